// Where the application is: the launcher, the login screen, the first-play guide, the map or a stage.
public enum TAppFlow
{
    StartScreen,
    LoginScreen,
    FirstGuide,
    Map,
    Game
}

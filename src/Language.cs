// Display language; Chinese_th is traditional Chinese (Taiwan).
public enum Language
{
    English,
    Chinese,
    Chinese_th
}

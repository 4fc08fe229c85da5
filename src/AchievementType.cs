// Achievements. A value is also the achievement's archive slot on the server (0..9), so the
// server's index is cast to this type. max stands for "no achievement".
public enum AchievementType
{
    Login = 3,
    WindMill = 4,
    CloudChaser = 5,
    FaceBook = 7,
    weichat = 8,
    max = 10
}

// The goal of a stage.
public enum GameTarget
{
    GetScore,
    ClearJelly,
    ClearChoco
}

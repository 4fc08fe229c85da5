// Difficulty levels of a tactic, 0..4; the value indexes the range and colour-weight rows of
// DefaultTestTactic, and TacticConfig names the starting level by these names.
public enum DifficultyType
{
    Xunhuan = 0,
    Easy = 1,
    Normal = 2,
    Hard = 3,
    Die = 4
}

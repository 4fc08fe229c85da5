// An item that unlocks at a stage, and the guide text shown when it first appears in a stage.
public class UnlockInGameFtue
{
    public string m_id;
    public int m_stage;
    public string m_text;
}

// One device bucket of a PlayerModelConfig list: devices whose id falls in Min..Max report to
// these GA keys and use this stage chooser list.
public class MachineIDSpace
{
    public string GAKey_game;
    public string GAKey_secret;
    public int Min;
    public int Max;
    public string StageChooserListName;
}

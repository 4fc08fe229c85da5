// What lies on a board cell; a cell's flag data says more (stone strength, chocolate kind).
public enum GridFlag
{
    Stone,
    Cage,
    Chocolate,
    Jelly,
    JellyDouble
}

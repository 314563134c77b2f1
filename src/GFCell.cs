/// <summary>
/// One cell of MainGameManager's [x, y, floor] game field: the letter written there, whether a
/// tile stands on it, how many letters are stacked on that tile and the tile's colour.
/// </summary>
public struct GFCell
{
    public char symbol;
    public bool occupied;
    public int numberOf;
    public WWConstants.BoneColor color;

    public GFCell(char symbol, bool occupied, int numberOf, WWConstants.BoneColor color)
    {
        this.symbol = symbol;
        this.occupied = occupied;
        this.numberOf = numberOf;
        this.color = color;
    }
}

/// <summary>
/// Row, column and character offset of a point in the parsed text; ToString formats it as "Pos
/// (Row:Column)", for example "12 (1:3)".
/// </summary>
public struct XmlFilePos
{
  public int Row ;
  public int Column ;
  public int Pos ;

  public XmlFilePos( int row, int col, int pos )
  {
    this.Row = row ;
    this.Column = col ;
    this.Pos = pos ;
  }

  public XmlFilePos( XmlFilePos pos ) : this( pos.Row, pos.Column, pos.Pos )
  {
  }

  public override string ToString()
  {
    return Pos.ToString() + " (" + Row.ToString() + ":" + Column.ToString() + ")" ;
  }

}

using System ;

/// <summary>
/// Carries one parser event; name, attributes and level are set only for element and declaration
/// events, text only for text and comment events.
/// </summary>
public class XmlNodeEventArgs
{
  public XmlNodeType Type ;
  public string Name ;
  public XmlAttributeCollection Attributes ;
  public string Text ;
  public XmlFilePos Start ;
  public XmlFilePos End ;
  public int Level ;

  public XmlNodeEventArgs( XmlNodeType type, string name, XmlAttributeCollection args, XmlFilePos start, XmlFilePos end, int level )
  {
    this.Type = type ;
    this.Name = name ;
    this.Attributes = args ;
    this.Start = start ;
    this.End = end ;
    this.Level = level ;
  }

  public XmlNodeEventArgs( XmlNodeType type, string text, XmlFilePos start, XmlFilePos end )
  {
    this.Type = type ;
    this.Text = text ;
    this.Start = start ;
    this.End = end ;
  }

}

/// <summary>
/// The kinds of node the parser raises an event for.
/// </summary>
public enum XmlNodeType
{
  DocumentStart,
  ElementStart,
  ElementEnd,
  Text,
  Comment
}

/// <summary>
/// Handles one parser event; what it returns for an element start becomes the parent of the
/// element's nested nodes.
/// </summary>
public delegate object XmlNodeEventHandler( object parent, XmlNodeEventArgs args ) ;

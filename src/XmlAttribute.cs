using System ;
using System.Collections ;

/// <summary>
/// A name and value pair read from a start tag or declaration; ToString writes it back as
/// name="value" with the value escaped.
/// </summary>
public class XmlAttribute
{
  public string Name = string.Empty ;
  public string Value = string.Empty ;

  public XmlAttribute( string name, string val )
  {
    this.Name = name ;
    this.Value = val ;
  }

  public override string ToString()
  {
    return Name + "=\"" + XmlDocument.PrepareTextForSave( Value ) + "\"" ;
  }

}

/// <summary>
/// Untyped list of attributes; lookups go by exact name in list order.
/// </summary>
public class XmlAttributeCollection : ArrayList
{
  public XmlAttributeCollection()
  {
  }

  /// <summary>
  /// Returns the first attribute with this exact name, or one of that name with an empty Value.
  /// </summary>
  public XmlAttribute this[ string name ]
  {
    get
    {
      foreach ( XmlAttribute xa in this )
      {
        if ( xa.Name == name )
        {
          return xa ;
        }
      }
      return new XmlAttribute( name, string.Empty ) ;
    }
  }

}

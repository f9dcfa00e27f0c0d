/*
 * Represents one parsed element with its attributes, trimmed text, child elements and source
 * positions, and renders it back as indented XML. Level sets the number of leading tabs, and
 * ToString recurses into the children, whose own Level values indent them. XmlElementCollection is
 * an ArrayList of elements with linear lookups by name that return the first match or all matches.
 */
using System ;
using System.Text ;
using System.Collections ;

public class XmlElement
{
  public string Name = string.Empty ;
  public string Text = string.Empty ;
  public XmlFilePos Start ;
  public XmlFilePos End ;
  public XmlFilePos BlockEnd ;
  public int Level ;
  public XmlAttributeCollection Attributes = new XmlAttributeCollection() ;
  public XmlElementCollection Elements = new XmlElementCollection() ;

  public XmlElement()
  {
  }

  public XmlElement this[ string name ]
  {
    get 
    {
      // Returns null when no child has the name, unlike the collection's indexer, which throws.
      return Elements.Find( name, false ) ;
    }
  }

  public virtual void ExtractInfo()
  {
    return ;
  }

  public override string ToString()
  {
    StringBuilder sb = new StringBuilder() ;
    for ( int i = 0; i < Level; i++ )
    {
      sb.Append( "\t" ) ;
    }
    sb.Append( "<" ) ;
    sb.Append( Name ) ;
    foreach ( XmlAttribute xa in Attributes )
    {
      sb.Append( " " ) ;
      sb.Append( xa.ToString() ) ;
    }
    // Whitespace-only text with no children gives a self-closing tag. Otherwise, for example,
    // Level 1, Name "a", Text "x" gives "\t<a>x", a newline, "\t</a>" and a newline.
    if ( Elements.Count == 0 && Text.Trim().Length == 0 )
    {
      sb.Append( "/>" ) ;
      sb.Append( Environment.NewLine ) ;
    }
    else
    {
      sb.Append( ">" ) ;
      sb.Append( XmlDocument.PrepareTextForSave( Text ) ) ;
      sb.Append( Environment.NewLine ) ;
      foreach ( XmlElement elem in Elements )
      {
        sb.Append( elem.ToString() ) ;
      }
      for ( int i = 0; i < Level; i++ )
      {
        sb.Append( "\t" ) ;
      }
      sb.Append( "</" ) ;
      sb.Append( Name ) ;
      sb.Append( ">" ) ;
      sb.Append( Environment.NewLine ) ;
    }
    return sb.ToString() ;
  }

}

public class XmlElementCollection : ArrayList
{
  public XmlElementCollection()
  {
  }

  public XmlElement this[ string name ]
  {
    get
    {
      XmlElement elem = Find( name, false ) ;
      if ( elem == null )
      {
        throw new Exception( "Element " + name + " not found" ) ;
      }
      return elem ;
    }
  }

  public XmlElement Find( string name, bool ignoreCase )
  {
    foreach ( XmlElement elem in this )
    {
      // With ignoreCase, string.Compare uses the current culture's rules.
      if ( string.Compare( elem.Name, name, ignoreCase ) == 0 )
      {
        return elem ;
      }
    }
    return null ;
  }

  public XmlElement Find( string name )
  {
    return Find( name, false ) ;
  }

  public XmlElementCollection FindAll( string name, bool ignoreCase )
  {
    XmlElementCollection al = new XmlElementCollection() ;
    foreach ( XmlElement elem in this )
    {
      if ( string.Compare( elem.Name, name, ignoreCase ) == 0 )
      {
        al.Add( elem ) ;
      }
    }
    return al ;
  }

  public XmlElementCollection FindAll( string name )
  {
    return FindAll( name, false ) ;
  }

}

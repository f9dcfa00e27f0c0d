/*
 * Reads XML text one character at a time and reports what it finds through the XmlNode event
 * instead of building a tree. Load alternates GetText, which collects characters up to the next
 * '<', with GetNode, which reads up to the next '>' and dispatches on the tag's prefix. A start
 * tag recurses: its handler reads text and nodes one level deeper until the matching end tag,
 * passing the event handler's return value down as the parent. Every character read advances the
 * shared CurPos, which error messages report.
 */
using System ;
using System.IO ;
using System.Text ;

public class XmlParser
{
  /// <summary>
  /// Load starts Row, Column and Pos at zero.
  /// </summary>
  protected XmlFilePos CurPos ;
  protected bool eof ;
  protected TextReader tr ;
  protected string filename ;
  protected Encoding encoding ;

  public XmlParser( string filename ) : this( filename, Encoding.UTF8 )
  {
  }

  public XmlParser( string filename, Encoding enc )
  {
    this.filename = filename ;
    this.encoding = enc ;
  }

  public event XmlNodeEventHandler XmlNode ;

  public string Filename
  {
    get
    {
      return filename ;
    }
  }

  public Encoding Encoding
  {
    get
    {
      return encoding ;
    }
  }

  protected object OnXmlNode( object parent, XmlNodeEventArgs args )
  {
    if ( XmlNode != null )
    {
      return XmlNode( parent, args ) ;
    }
    return null ;
  }

  public virtual void Load()
  {
    FileInfo fi = new FileInfo( filename ) ;
    if ( !fi.Exists )
    {
      throw new Exception( "The file " + filename + " does not exist" ) ;
    }
    // true lets a byte-order mark override the given encoding.
    Load( new StreamReader( filename, encoding, true ) ) ;
  }

  public virtual void Load( string data )
  {
    Load( new StringReader( data ) ) ;
  }

  public virtual void Load( TextReader tr )
  {
    try
    {
      this.tr = tr ;
      // Resets state so one parser can load several inputs in turn.
      eof = false ;
      CurPos = new XmlFilePos( 0, 0, 0 ) ;
      GetText( null ) ;
      while ( !eof )
      {
        GetNode( null, string.Empty, 0 ) ;
        GetText( null ) ;
      }
    }
    catch ( Exception e )
    {
      // Any failure, including one thrown by an event handler, is rethrown with the file name and
      // the position reached.
      throw new Exception( e.Message + " in " + filename + " at position " + CurPos.ToString() ) ;
    }
    finally
    {
      tr.Close() ;
    }
  }

  protected virtual void GetText( object parent )
  {
    XmlFilePos start = new XmlFilePos( CurPos ) ;
    char [] b = new char [ 1 ] ;
    char c ;
    bool line = false ;
    char oldC = '\0' ;

    StringBuilder sb = new StringBuilder() ;
    while ( !eof )
    {
      // Peek leaves the '<' unread, so GetNode starts at it.
      int i = tr.Peek() ;
      if ( i < 0 )
      {
        eof = true ;
        break ;
      }
      if ( ( char ) i == '<' )
      {
        break ;
      }
      tr.Read( b, 0, 1 ) ;
      c = b [ 0 ] ;
      if ( c == '\r' || c == '\n' )
      {
        // A newline directly after a different newline character only advances Pos, so "\r\n"
        // counts as one row. A repeated character takes the else branch, so "\n\n" and "\r\n\r\n"
        // each count two rows.
        if ( line && c != oldC )
        {
          sb.Append( c ) ;
          CurPos.Pos++ ;
        }
        else
        {
          sb.Append( c ) ;
          CurPos.Pos++ ;
          CurPos.Row++ ;
          CurPos.Column = 0 ;
          line = true ;
          oldC = c ;
        }
      }
      else
      {
        line = false ;
        sb.Append( c ) ;
        CurPos.Pos++ ;
        CurPos.Column++ ;
      }
    }
    if ( sb.Length > 0 )
    {
      // The event carries decoded text and spans from where this call began to where it stopped.
      OnXmlNode( parent, new XmlNodeEventArgs( XmlNodeType.Text, HandleEscapeEntities( sb.ToString() ), start, CurPos ) ) ;
    }
  }

  /// <summary>
  /// Decodes only the five named entities; any other, such as a numeric reference, throws. Each
  /// '&amp;' is paired with the next ';' after it, so "x&amp;amp;y" gives "x&amp;y", and an '&amp;'
  /// with no later ';' throws.
  /// </summary>
  public virtual string HandleEscapeEntities( string s )
  {
    StringBuilder sb = new StringBuilder();
    int st = 0 ;
    while ( st < s.Length && st >= 0 )
    {
      int i = s.IndexOf( '&', st ) ;
      if ( i < 0 )
      {
        break ;
      }
      int j = s.IndexOf( ';', i ) ;
      if ( j < 0 )
      {
        throw new Exception( "Escape entity is missing semicolon terminator" ) ;
      }
      sb.Append( s.Substring( st, i - st ) );
      // a runs from '&' to ';' inclusive, e.g. "&lt;" for i = 0, j = 3.
      string a = s.Substring( i, j - i + 1 ) ;
      string r = string.Empty ;
      switch ( a )
      {
        case "&lt;" :
          r = "<" ;
          break ;
        case "&gt;" :
          r = ">" ;
          break ;
        case "&amp;" :
          r = "&" ;
          break ;
        case "&apos;" :
          r = "\'" ;
          break ;
        case "&quot;" :
          r = "\"" ;
          break ;
        default :
          throw new Exception( "Illegal escape entity (" + a + ")" ) ;
      }
      sb.Append( r ) ;
      st = j + 1 ;
    }
    // Appends the text after the last entity, or the whole string when it has none.
    if ( st < s.Length )
    {
      sb.Append( s.Substring( st, s.Length - st ) ) ;
    }
    return sb.ToString() ;
  }

  protected virtual bool GetNode( object parent, string name, int level )
  {
    XmlFilePos start = new XmlFilePos(CurPos);
    char[] b = new char [ 1 ] ;
    char c ;
    bool line = false ;
    char oldC = '\0'  ;
    
    StringBuilder sb = new StringBuilder() ;
    while ( !eof )
    {
      // Reading stops at the first '>' whatever precedes it, so a '>' inside an attribute value or
      // comment ends the tag there, and the handlers below get only the part read so far.
      if ( tr.Read( b, 0, 1 ) == 0 )
      {
        eof = true ;
        break ;
      }
      c = b [ 0 ] ;
      if ( c == '\r' || c == '\n' )
      {
        if ( line && c != oldC )
        {
          sb.Append( c ) ;
          CurPos.Pos++ ;
        }
        else
        {
          sb.Append( c ) ;
          CurPos.Pos++ ;
          CurPos.Row++ ;
          CurPos.Column = 0 ;
          line = true ;
          oldC = c ;
        }
      }
      else
      {
        line = false ;
        sb.Append( c ) ;
        CurPos.Pos++ ;
        CurPos.Column++ ;
        if ( c == '>' )
        {
          break ;
        }
      }
    }
    // s begins with '<', since every caller reaches here only after GetText stopped at one.
    string s = sb.ToString() ;
    if ( s.StartsWith( "<?" ) )
    {
      GetDocInfo( parent, s, start, CurPos ) ;
    }
    else if ( s.StartsWith( "<!--" ) )
    {
      GetComment( parent, s, start, CurPos ) ;
    }
    else if ( s.StartsWith( "</" ) )
    {
      // Only an end tag returns true, which tells the start-tag loop that its element is closed.
      // Children were read at level + 1, so level - 1 is the closing element's own level.
      GetEndElement( parent, s, name, start, CurPos, level - 1 ) ;
      return true ;
    }
    else
    {
      GetStartElement( parent, s, start, CurPos, level ) ;
    }
    return false ;
  }

  protected void GetEndElement( object parent, string s, string name, XmlFilePos start, XmlFilePos end, int level )
  {
    if ( !s.EndsWith( ">" ) )
    {
      throw new Exception( "Illegal element end tag \"" + s + "\"" ) ;
    }
    // Drops "</" and ">". The name must equal the start tag's name exactly, case included.
    string elemName = s.Substring( 2, s.Length - 3 ).Trim() ;
    if ( elemName != name )
    {
      throw new Exception( "End tag " + elemName + " does not match start tag " + name ) ;
    }
    OnXmlNode( parent, new XmlNodeEventArgs( XmlNodeType.ElementEnd, name, null, start, end, level ) ) ;
  }

  protected void GetStartElement( object parent, string s, XmlFilePos start, XmlFilePos end, int level )
  {
    if ( !s.EndsWith( ">" ) )
    {
      throw new Exception( "Illegal element start tag \"" + s + "\"" ) ;
    }
    bool closeTag = false ;
    string s2 ;
    if ( s.EndsWith( "/>" ) )
    {
      closeTag = true ;
      // For example, "<a b=\"1\"/>" gives s2 = "a b=\"1\"". closeTag then skips reading content,
      // so no ElementEnd event is raised.
      s2 = s.Substring( 1, s.Length - 3 ).Trim() ;
    }
    else
    {
      s2 = s.Substring( 1, s.Length - 2 ).Trim() ;
    }
    int pos = 0 ;
    string name = GetElementName( s2, ref pos ) ;
    XmlAttributeCollection attributes = new XmlAttributeCollection() ;
    while ( pos < s2.Length )
    {
      attributes.Add( GetAttribute( s2, ref pos ) ) ;
    }
    // The handler's return value becomes the parent of everything inside this element.
    object newParent = OnXmlNode( parent, new XmlNodeEventArgs( XmlNodeType.ElementStart, name, attributes, start, end, level ) ) ;
    if ( !closeTag )
    {
      GetText( newParent ) ;
      // Stops when GetNode reports the matching end tag or the input ends.
      while ( !eof )
      {
        if ( GetNode( newParent, name, level + 1 ) )
        {
          break ;
        }
        GetText( newParent ) ;
      }
    }
  }

  protected void GetComment( object parent, string s, XmlFilePos start, XmlFilePos end )
  {
    if ( !s.EndsWith( "-->" ) )
    {
      throw new Exception( "Illegal comment tag \"" + s + "\"" ) ;
    }
    // Drops "<!--" and "-->".
    string comment = s.Substring( 4, s.Length - 7 ) ;
    OnXmlNode( parent, new XmlNodeEventArgs( XmlNodeType.Comment, comment, start, end ) ) ;
  }

  protected void GetDocInfo( object parent, string s, XmlFilePos start, XmlFilePos end )
  {
    if ( !s.EndsWith( "?>" ) )
    {
      throw new Exception( "Illegal document tag \"" + s + "\"" ) ;
    }
    // For example, "<?xml version=\"1.0\"?>" gives name "xml" and one attribute; the name is
    // passed on without a check.
    string s2 = s.Substring( 2, s.Length - 4 ).Trim() ;
    int pos = 0 ;
    string name = GetElementName( s2, ref pos ) ;
    XmlAttributeCollection attributes = new XmlAttributeCollection() ;
    while ( pos < s2.Length )
    {
      attributes.Add( GetAttribute( s2, ref pos ) );
    }
    OnXmlNode( parent, new XmlNodeEventArgs( XmlNodeType.DocumentStart, name, attributes, start, end, 0 ) ) ;
  }

  protected void SkipWhitespaces( string s, ref int pos )
  {
    while ( pos < s.Length )
    {
      if ( !char.IsWhiteSpace( s , pos ) )
      {
        break ;
      }
      pos++ ;
    }
  }

  protected string GetElementName( string s, ref int pos )
  {
    SkipWhitespaces( s, ref pos ) ;
    int start = pos ;
    while ( pos < s.Length )
    {
      // The name runs up to the first whitespace, so "<a/>" yields "a", because the '/' was
      // trimmed off before this.
      if ( char.IsWhiteSpace( s , pos ) )
      {
        break ;
      }
      pos++ ;
    }
    return s.Substring( start, pos - start ) ;
  }

  protected XmlAttribute GetAttribute( string s, ref int pos )
  {
    SkipWhitespaces( s, ref pos ) ;
    string name = GetAttributeName( s, ref pos ) ;
    SkipWhitespaces( s, ref pos ) ;
    // Every attribute needs '=' and a value; a bare name throws.
    if ( pos >= s.Length || s [ pos ] != '=' )
    {
      throw new Exception( "Illegal attribute statement (" + name + ") \"" + s + "\"" ) ;
    }
    pos++ ;
    SkipWhitespaces( s, ref pos ) ;
    string val = GetAttributeValue( s, ref pos ) ;
    return new XmlAttribute( name, val ) ;
  }

  protected string GetAttributeName( string s, ref int pos )
  {
    int start = pos ;
    while ( pos < s.Length )
    {
      if ( char.IsWhiteSpace( s , pos ) || s [ pos ] == '=' )
      {
        break ;
      }
      pos++ ;
    }
    return s.Substring( start, pos - start ) ;
  }

  protected string GetAttributeValue( string s, ref int pos )
  {
    // Only double-quoted values are accepted; a single-quoted value throws.
    if ( pos >= s.Length || s [ pos ] != '\"' )
    {
      throw new Exception( "Illegal attribute statement \"" + s + "\"" ) ;
    }
    pos++ ;
    int start = pos ;
    while ( pos < s.Length )
    {
      if ( s [ pos ] == '\"' )
      {
        break ;
      }
      pos++ ;
    }
    if ( pos >= s.Length || s [ pos ] != '\"' )
    {
      throw new Exception( "Illegal attribute statement \"" + s + "\"" ) ;
    }
    pos++ ;
    // After pos++ passes the closing quote, pos - start - 1 is the value's length. For "\"ab\""
    // from 0, start = 1, the quote is at 3 and pos = 4, so the length is 2, giving "ab".
    return HandleEscapeEntities( s.Substring( start, pos - start - 1 ) ) ;
  }

}

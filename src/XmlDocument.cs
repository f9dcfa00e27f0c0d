/*
 * Holds an XML document's declaration attributes and its root element tree, and writes them back
 * to a file. The loader fills Attributes and RootElement, then calls ExtractInfo. Saving writes
 * ToString, which renders the declaration on one line followed by the root element's recursive
 * text.
 */
using System ;
using System.IO ;
using System.Text ;

public class XmlDocument
{
  public string FileName = string.Empty ;
  public XmlFilePos Start ;
  public XmlFilePos End ;
  public string Version = string.Empty ;
  public string Encoding = string.Empty ;
  public string Standalone = string.Empty ;
  public XmlAttributeCollection Attributes = new XmlAttributeCollection() ;
  public XmlElement RootElement ;

  public XmlDocument( string filename )
  {
    FileName = filename ;
  }

  /// <summary>
  /// Reads the three values by name from Attributes, so Attributes must be filled first; the loader
  /// calls this right after assigning them.
  /// </summary>
  public virtual void ExtractInfo() 
  {
    Version = Attributes[ "version" ].Value ;
    Encoding = Attributes[ "encoding" ].Value ;
    Standalone = Attributes[ "standalone" ].Value ;
  }

  public void Save()
  {
    Save( System.Text.Encoding.UTF8 ) ;
  }

  public virtual void Save( System.Text.Encoding enc )
  {
    StreamWriter sw = null ;
    try
    {
      // The false argument overwrites an existing file rather than appending to it.
      sw = new StreamWriter( FileName, false, enc ) ;
      sw.Write( ToString() ) ;
    }
    catch ( Exception e )
    {
      // Only the inner exception's message is kept, prefixed with the file name.
      throw new Exception( "Error when saving " + FileName + " : " + e.Message ) ;
    }
    finally
    {
      if ( sw != null )
      {
        sw.Close() ;
      }
    }
  }

  public void SaveAs( string fileName )
  {
    SaveAs( fileName, System.Text.Encoding.UTF8 ) ;
  }

  public virtual void SaveAs( string fileName, System.Text.Encoding enc )
  {
    // The name changes before saving, so it stays changed even if the save throws.
    this.FileName = fileName ;
    Save( enc ) ;
  }

  public override string ToString()
  {
    StringBuilder sb = new StringBuilder() ;
    sb.Append( "<?xml" ) ;
    foreach ( XmlAttribute xa in Attributes )
    {
      sb.Append( " " ) ;
      sb.Append( xa.ToString() ) ;
    }
    sb.Append( "?>" ) ;
    sb.Append( Environment.NewLine ) ;
    // RootElement must be set, since it is dereferenced without a check.
    sb.Append( RootElement.ToString() ) ;
    return sb.ToString() ;
  }

  /// <summary>
  /// Replaces the five XML special characters with their named entities, the same set that
  /// HandleEscapeEntities in XmlParser decodes.
  /// </summary>
  public static string PrepareTextForSave( string v )
  {
    int s = 0 ;
    while ( s >= 0 )
    {
      // Each match is replaced in place and the scan resumes one past the inserted '&', so the '&'
      // of a replacement is never escaped again; "a<b" becomes "a&lt;b" with s = 2.
      int i = v.IndexOfAny( new char [] { '&', '<', '>', '\'', '\"' }, s ) ;
      if ( i < 0 )
      {
        break ;
      }
      s = i + 1 ;
      switch ( v[ i ] )
      {
        case '&' :
          v = v.Substring( 0, i ) + "&amp;" + v.Substring( s ) ;
          break ;
        case '<' :
          v = v.Substring( 0, i ) + "&lt;" + v.Substring( s ) ;
          break ;
        case '>' :
          v = v.Substring( 0, i ) + "&gt;" + v.Substring( s ) ;
          break ;
        case '\'' :
          v = v.Substring( 0, i ) + "&apos;" + v.Substring( s ) ;
          break ;
        case '\"' :
          v = v.Substring( 0, i ) + "&quot;" + v.Substring( s ) ;
          break ;
      } 
    }
    return v ;
  }

}

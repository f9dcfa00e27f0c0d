/*
 * Builds an XmlDocument tree from an XmlParser's node events. Each element-start event creates an
 * XmlElement and returns it, and the parser hands that back as the parent of the nested nodes. An
 * element with no parent becomes the root, and only one root is allowed. Comment events fall
 * through and are ignored.
 */
using System ;
using System.Text ;

public class XmlDocumentLoader
{
  private XmlParser xp ;
  private XmlDocument doc ;
  private bool docFlag ;

  public XmlDocumentLoader() : this( string.Empty, System.Text.Encoding.UTF8 )
  {
  }

  public XmlDocumentLoader( string filename ) : this( filename, System.Text.Encoding.UTF8 )
  {
  }

  public XmlDocumentLoader( string filename, System.Text.Encoding enc )
  {
    xp = new XmlParser( filename, enc ) ;
    xp.XmlNode += new XmlNodeEventHandler( xp_XmlNode ) ;
  }

  public XmlDocument Load()
  {
    // Reset so the same loader can be reused; each load builds a new document.
    docFlag = false ;
    // The document takes the parser's file name, for Load(string) too, so Save writes there.
    doc = new XmlDocument( xp.Filename ) ;
    xp.Load() ;
    return doc ;
  }

  public XmlDocument Load( string data )
  {
    docFlag = false ;
    doc = new XmlDocument( xp.Filename ) ;
    xp.Load( data ) ;
    return doc ;
  }

  private object xp_XmlNode( object parent, XmlNodeEventArgs args )
  {
    if ( args.Type == XmlNodeType.DocumentStart )
    {
      if ( docFlag )
      {
        throw new Exception( "The document isn't well formed. Only one document start tag may be specified and it must be the first element in the document." ) ;
      }
      doc.Attributes = args.Attributes ;
      doc.Start = args.Start ;
      doc.End = args.End ;
      docFlag = true ;
      doc.ExtractInfo() ;

      return doc ;
    }
    else if ( args.Type == XmlNodeType.ElementStart )
    {
      XmlElement elem = new XmlElement() ;
      elem.Name = args.Name ;
      elem.Attributes = args.Attributes ;
      elem.Start = args.Start ;
      // Both positions start at the end of the start tag. An ElementEnd event later moves BlockEnd
      // to the end of the closing tag, so for a self-closing tag the two stay equal.
      elem.BlockEnd = elem.End = args.End ;
      elem.Level = args.Level ;
      if ( parent == null )
      {
        if ( doc.RootElement != null )
        {
          throw new Exception( "The xml document can only contain one root element." ) ;
        }
        doc.RootElement = elem ;
      }
      else
      {
        (( XmlElement ) parent).Elements.Add( elem ) ;
      }
      elem.ExtractInfo() ;
      return elem ;
    }
    else if ( args.Type == XmlNodeType.ElementEnd )
    {
      ( ( XmlElement ) parent ).BlockEnd = args.End ;
    }
    else if ( args.Type == XmlNodeType.Text )
    {
      // Pieces are trimmed and joined with no separator, so "a <b/> c" inside one element gives
      // Text "ac". Whitespace-only pieces and text outside any element are dropped.
      string s = args.Text.Trim() ;
      if ( parent != null && s.Length > 0 )
      {
        ( ( XmlElement ) parent ).Text += s ;
      }
    }
    return null ;
  }

}

/*
 * The tests drive the library the way callers do: documents loaded from strings and temporary
 * files, the event parser used directly with a handler, element and attribute look-ups, ToString
 * output, and malformed input whose exception messages end with an offset (line:column) position.
 * Every test builds its own loader or parser, so no state is shared between them.
 */
using System ;
using System.Collections.Generic ;
using System.IO ;
using Xunit ;

/// <summary>
/// Exercises the library as a caller does: loading, event parsing, look-ups, writing and rejected
/// input.
/// </summary>
public class XmlLibTests
{
  [Fact]
  public void LoadFromString_BuildsTreeWithPositions()
  {
    string data = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n<a x=\"1 &lt; 2\">\r\n  hi <b/> there\r\n</a>" ;
    XmlDocumentLoader loader = new XmlDocumentLoader() ;
    XmlDocument doc = loader.Load( data ) ;
    Assert.Equal( "1.0", doc.Version ) ;
    Assert.Equal( "utf-8", doc.Encoding ) ;
    Assert.Equal( "yes", doc.Standalone ) ;
    XmlElement a = doc.RootElement ;
    Assert.Equal( "a", a.Name ) ;
    Assert.Equal( 0, a.Level ) ;
    Assert.Equal( "1 < 2", a.Attributes[ "x" ].Value ) ;
    Assert.Equal( "hithere", a.Text ) ;
    XmlElement b = ( XmlElement ) a.Elements[ 0 ] ;
    Assert.Equal( "b", b.Name ) ;
    Assert.Equal( 1, b.Level ) ;
    Assert.Equal( "57 (1:0)", a.Start.ToString() ) ;
    Assert.Equal( "73 (1:16)", a.End.ToString() ) ;
    Assert.Equal( "96 (3:4)", a.BlockEnd.ToString() ) ;
    Assert.Equal( "80 (2:5)", b.Start.ToString() ) ;
    Assert.Equal( "84 (2:9)", b.BlockEnd.ToString() ) ;
    // A reused loader builds a new document, with positions counted from the new input's start.
    XmlDocument again = loader.Load( "<c/>" ) ;
    Assert.Equal( "c", again.RootElement.Name ) ;
    Assert.Equal( "0 (0:0)", again.RootElement.Start.ToString() ) ;
    // The first document keeps its own root after the loader is reused.
    Assert.Equal( "a", doc.RootElement.Name ) ;
  }

  [Fact]
  public void SaveAs_WritesFileThatLoadsBack()
  {
    XmlDocument doc = new XmlDocumentLoader().Load( "<?xml version=\"1.0\"?><r a=\"&amp;\"><c>t</c><e/></r>" ) ;
    string path = Path.GetTempFileName() ;
    try
    {
      doc.SaveAs( path ) ;
      XmlDocument back = new XmlDocumentLoader( path ).Load() ;
      Assert.Equal( path, back.FileName ) ;
      // A round trip must reproduce the same text, so both the writer and the reader are checked
      // together.
      Assert.Equal( doc.ToString(), back.ToString() ) ;
      Assert.Equal( "&", back.RootElement.Attributes[ "a" ].Value ) ;
      Assert.Equal( "t", back.RootElement[ "c" ].Text ) ;
    }
    finally
    {
      File.Delete( path ) ;
    }
  }

  [Fact]
  public void LoadFromMissingFile_Throws()
  {
    string path = Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString() + ".xml" ) ;
    // Assert.Throws demands exactly Exception, not a subclass.
    Exception e = Assert.Throws<Exception>( () => new XmlDocumentLoader( path ).Load() ) ;
    Assert.Equal( "The file " + path + " does not exist", e.Message ) ;
  }

  [Fact]
  public void Parser_RaisesEachNodeWithHandlerResultAsParent()
  {
    List<string> seen = new List<string>() ;
    XmlParser xp = new XmlParser( string.Empty ) ;
    xp.XmlNode += delegate( object parent, XmlNodeEventArgs args )
    {
      // parent is whatever the handler returned for the enclosing ElementStart, so top-level nodes
      // print an empty parent. Comments and text have no Name, so their Text is shown.
      seen.Add( args.Type + ":" + parent + ":" + ( args.Name ?? args.Text ) ) ;
      // Returning "P" plus the name makes that string the parent of nodes inside the element.
      return args.Type == XmlNodeType.ElementStart ? "P" + args.Name : null ;
    } ;
    xp.Load( "<?xml version=\"1.0\"?><r><!-- c --><e>t</e></r>" ) ;
    Assert.Equal( new string [] {
      "DocumentStart::xml",
      "ElementStart::r",
      "Comment:Pr: c ",
      "ElementStart:Pr:e",
      "Text:Pe:t",
      "ElementEnd:Pe:e",
      "ElementEnd:Pr:r" }, seen ) ;
  }

  [Fact]
  public void LookUps_ByNameAndCase()
  {
    XmlDocument doc = new XmlDocumentLoader().Load( "<?xml version=\"1.0\"?><r><Item n=\"1\"/><item n=\"2\"/><item n=\"3\"/></r>" ) ;
    XmlElement r = doc.RootElement ;
    // The indexer matches case-sensitively and returns the first match, so it skips Item and
    // yields n=2. A missing name gives null here, while Elements[...] throws.
    Assert.Equal( "2", r[ "item" ].Attributes[ "n" ].Value ) ;
    Assert.Null( r[ "none" ] ) ;
    Exception e = Assert.Throws<Exception>( () => r.Elements[ "none" ] ) ;
    Assert.Equal( "Element none not found", e.Message ) ;
    Assert.Null( r.Elements.Find( "ITEM" ) ) ;
    // The second argument true switches the match to ignore case.
    Assert.Equal( "1", r.Elements.Find( "ITEM", true ).Attributes[ "n" ].Value ) ;
    Assert.Equal( 2, r.Elements.FindAll( "item" ).Count ) ;
    Assert.Equal( 3, r.Elements.FindAll( "ITEM", true ).Count ) ;
    // Missing declaration attributes leave the fields empty.
    Assert.Equal( string.Empty, doc.Encoding ) ;
    Assert.Equal( string.Empty, doc.Standalone ) ;
    // Attribute names match case-sensitively too, and a miss gives an empty-valued attribute, not
    // null.
    Assert.Equal( string.Empty, r[ "item" ].Attributes[ "N" ].Value ) ;
  }

  [Fact]
  public void ToString_WritesIndentedEscapedText()
  {
    XmlDocument doc = new XmlDocumentLoader().Load( "<?xml version=\"1.0\"?><r a=\"x &quot;y&quot;\"><c>1 &lt; 2 &amp; 3</c><e></e></r>" ) ;
    string nl = Environment.NewLine ;
    // Each level adds one tab. Text follows its start tag on the same line, the end tag goes on
    // its own line, the empty e collapses to <e/>, and quotes are escaped again.
    Assert.Equal( "<?xml version=\"1.0\"?>" + nl +
      "<r a=\"x &quot;y&quot;\">" + nl +
      "\t<c>1 &lt; 2 &amp; 3" + nl +
      "\t</c>" + nl +
      "\t<e/>" + nl +
      "</r>" + nl, doc.ToString() ) ;
  }

  [Theory]
  [InlineData( "<a></b>", "End tag b does not match start tag a", "7 (0:7)" )]
  [InlineData( "<a/>\n<b/>", "The xml document can only contain one root element.", "9 (1:4)" )]
  [InlineData( "<?xml version=\"1.0\"?><?xml version=\"1.0\"?><a/>", "Only one document start tag may be specified", "42 (0:42)" )]
  [InlineData( "<a x='1'/>", "Illegal attribute statement", "10 (0:10)" )]
  [InlineData( "<a>&foo;</a>", "Illegal escape entity (&foo;)", "8 (0:8)" )]
  [InlineData( "<a>x & y</a>", "Escape entity is missing semicolon terminator", "8 (0:8)" )]
  public void Load_RejectsBadInputWithPosition( string data, string message, string position )
  {
    Exception e = Assert.Throws<Exception>( () => new XmlDocumentLoader().Load( data ) ) ;
    Assert.Contains( message, e.Message ) ;
    Assert.EndsWith( " at position " + position, e.Message ) ;
  }

}

using System ;

/// <summary>
/// Loads the XML file named by the first argument, prints a summary of it and saves it under the
/// name given by the second argument.
/// </summary>
public class Program
{
  public static void Main( string [] args )
  {
    XmlDocument doc = new XmlDocumentLoader( args[ 0 ] ).Load() ;
    Console.WriteLine( "Version: " + doc.Version + ", encoding: " + doc.Encoding ) ;
    Console.WriteLine( "Root: " + doc.RootElement.Name ) ;
    foreach ( XmlElement elem in doc.RootElement.Elements )
    {
      Console.Write( "  " + elem.Name ) ;
      foreach ( XmlAttribute xa in elem.Attributes )
      {
        Console.Write( " " + xa.ToString() ) ;
      }
      Console.WriteLine() ;
    }
    doc.SaveAs( args[ 1 ] ) ;
    Console.WriteLine( "Saved " + args[ 1 ] ) ;
  }

}

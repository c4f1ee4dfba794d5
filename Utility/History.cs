/*
 * The recent-files list: one path per line in its file, most recent first, at most max entries.
 */
using System.Collections.Generic;
using System.IO;

namespace Utility
{
  public class History
  {
    public History( int max )
    {
      this.max = max;
    }

    /// <summary>
    /// A missing file leaves the list empty.
    /// </summary>
    public void Read( string path )
    {
      names.Clear();

      if ( File.Exists( path ) == false )
        return;

      foreach ( string line in File.ReadAllLines( path ) )
      {
        if ( line.Trim() != "" && names.Count < max && names.Contains( line.Trim() ) == false )
          names.Add( line.Trim() );
      }
    }

    public void Write( string path )
    {
      Directory.CreateDirectory( Path.GetDirectoryName( Path.GetFullPath( path ) ) );
      File.WriteAllLines( path, names );
    }

    /// <summary>
    /// Puts the path at the top; a path already listed moves there instead of showing twice.
    /// </summary>
    public void Add( string path )
    {
      names.Remove( path );
      names.Insert( 0, path );

      if ( names.Count > max )
        names.RemoveRange( max, names.Count - max );
    }

    public void Remove( string path )
    {
      names.Remove( path );
    }

    public List<string> GetNames()
    {
      return new List<string>( names );
    }

    int max;
    List<string> names = new List<string>();
  }
}

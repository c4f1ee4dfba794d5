/*
 * Random number source for quest, task and objective uids. A uid of 0 means "no uid yet"
 * (App.FixupUids), so UInt never returns 0.
 */
using System;

namespace Utility
{
  public class RndGen
  {
    public RndGen()
    {
      random = new Random();
    }

    public uint UInt()
    {
      uint value = 0;

      while ( value == 0 )
        value = ( (uint)random.Next( 0x10000 ) << 16 ) | (uint)random.Next( 0x10000 );

      return value;
    }

    Random random;
  }
}

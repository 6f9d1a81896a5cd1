/*
 * Extension methods that copy from the source's current position to its end into a destination.
 * The overload is chosen at compile time from the static types: a buffered loop for any streams,
 * one write when the source is a MemoryStream, and a direct fill of the destination's buffer when
 * the destination is a MemoryStream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    internal static class StreamHelper
    {
        public static void CopyTo( this Stream src, Stream dest )
        {
            int count;

            // For a seekable source, the buffer is sized to the bytes left, up to 8192. For
            // example, 3000 bytes left gives a 3000-byte buffer.
            int bufferSize = ( src.CanSeek ) ? (int) Math.Min( src.Length - src.Position, 8192 ) : 8192;

            byte[] buffer = new byte[ bufferSize ];

            do
            {
                // The loop ends when Read returns 0. That last pass writes zero bytes.
                count = src.Read( buffer, 0, buffer.Length );
                dest.Write( buffer, 0, count );
            }
            while ( count != 0 );
        }

        public static void CopyTo( this MemoryStream src, Stream dest )
        {
            // ToArray copies the whole stream, but only the bytes from Position onward are
            // written. The source Position is not moved.
            dest.Write( src.ToArray(), (int) src.Position, (int) ( src.Length - src.Position ) );
        }

        public static void CopyTo( this Stream src, MemoryStream dest )
        {
            if ( src.CanSeek )
            {
                // The destination grows to its current position plus the source bytes remaining.
                // For example, a position of 10 with 100 bytes left gives a length of 110, and
                // reads fill buffer[10..110).
                int pos = (int) dest.Position;
                int length = (int) ( src.Length - src.Position ) + pos;
                dest.SetLength( length );

                byte[] buffer = dest.GetBuffer();
                while ( pos < length )
                    pos += src.Read( buffer, pos, length - pos );
            }
            else
                src.CopyTo( (Stream) dest );
        }
    }
}

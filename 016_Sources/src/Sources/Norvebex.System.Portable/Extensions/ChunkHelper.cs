using System.Collections.Generic;

namespace System
{
    public static class ChunkHelper
    {
        /// <summary>
        /// Teilt eine Folge in Stücke von höchstens size Elementen (z. B. für IN-Listen einer Datenbankabfrage).
        /// </summary>
        public static IEnumerable<T[]> Chunk<T>(this IEnumerable<T> source, int size)
        {
            var chunk = new List<T>(size);
            foreach (var item in source)
            {
                chunk.Add(item);
                if (chunk.Count == size)
                {
                    yield return chunk.ToArray();
                    chunk.Clear();
                }
            }
            if (chunk.Count > 0)
            {
                yield return chunk.ToArray();
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace RenriNex.Entities
{
   /// <summary>
   /// Binary data of an item, stored in a blob column.
   /// </summary>
   public class Blob
   {
      private byte[] buffer;

      internal byte[] Buffer
      {
         get { return this.buffer; }
         set { this.buffer = value; }
      }

      public bool IsNull
      {
         get { return this.buffer == null; }
      }

      public byte[] GetBlob()
      {
         return this.buffer;
      }

      public void SetBlob(byte[] value)
      {
         this.buffer = value;
      }
   }
}

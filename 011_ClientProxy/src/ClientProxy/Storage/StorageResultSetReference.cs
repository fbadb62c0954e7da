/*
 * A reference to the cell at Row and Col of the result set named by Target, written as
 * @Target[Row, Col] Name. For example, @q[0, 2] x parses back to Target q, Row 0, Col 2 and Name
 * x.
 */
namespace Weltador.Cloud.Scripting
{
   //For server to server communication
   public class StorageResultSetReference : StorageReference
   {
      protected int mRow;
      protected int mCol;

      #region Public Accessors
      public int Row
      {
         get { return mRow; }
         set { mRow = value; }
      }

      public int Col
      {
         get { return mCol; }
         set { mCol = value; }
      }
      #endregion

      public StorageResultSetReference(string name, string target, int row, int col)
         : base(name, target)
      {
         mRow = row;
         mCol = col;
      }

      public override string ToScript(bool debugOutput)
      {
         return "@" + mTarget + "[" + mRow + ", " + mCol + "] " + mName;
      }
   }
}

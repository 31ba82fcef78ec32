/*
 * Defines the library's exception types. Most carry a fixed message set by a parameterless
 * constructor. The two table exceptions instead build Message from a title followed by each entry
 * of the exception's Data dictionary, through one shared formatter. Because Message is computed
 * each time it is read, entries added to Data after construction, even after the throw, still
 * appear in it.
 */
namespace NorviMex
{
    using System;
    using System.Collections;
    using System.Text;

    // Every throw in the library is a parameterless "new X()", and callers rewrap with e.Message,
    // so each exception carries a message that says what went wrong.
    public class VectorEmptyException : Exception { public VectorEmptyException() : base("The vector is empty.") { } }
    public class EmptyTableException : Exception { public EmptyTableException() : base("The table is empty.") { } }
    public class FieldNotFoundInTable : Exception { public FieldNotFoundInTable() : base("The field is not found in the table.") { } }
    public class VectorLengthException : Exception { public VectorLengthException() : base("The vectors have different lengths.") { } }
    public class NullObjectException : Exception { public NullObjectException() : base("The object is null.") { } }
    public class MatrixEmptyException : Exception { public MatrixEmptyException() : base("The matrix is empty.") { } }
    public class IndexVectorNotUniqueException : Exception { public IndexVectorNotUniqueException() : base("The index vector has repeated values.") { } }
    public class ImproperIndexValue : Exception { public ImproperIndexValue() : base("The index value is out of range.") { } }
    public class DifferentMetaDataException : Exception { public DifferentMetaDataException() : base("The tables have different metadata.") { } }
    public class VectorNotUniqueException : Exception { public VectorNotUniqueException() : base("The vector has repeated values.") { } }
    public class MissingFieldInBaseRow : Exception { public MissingFieldInBaseRow() : base("A field is missing in the base row.") { } }
    public class IncompatipleDataTypeException : Exception { public IncompatipleDataTypeException() : base("The data type is not compatible.") { } }
    public class ImproperFieldTypeException : Exception { public ImproperFieldTypeException() : base("The field type is not proper for this operation.") { } }
    public class StringDoesNotMatchPattern : Exception { public StringDoesNotMatchPattern() : base("The string does not match the pattern.") { } }
    public class ImproperVectorLengthException : Exception { public ImproperVectorLengthException() : base("The vector length is not proper.") { } }
    public class ImproperFieldMetaDataException : Exception { public ImproperFieldMetaDataException() : base("The field is not defined properly in the metadata.") { } }
    public class ExcelReadException : Exception { public ExcelReadException() : base("The Excel file could not be read.") { } }
    public class DictionaryDoesNotContainKey : Exception { public DictionaryDoesNotContainKey() : base("The dictionary does not contain the key.") { } }
    public class CommonTableColumns : Exception { public CommonTableColumns() : base("The tables have common columns.") { } }

    /// <summary>Database read failure; its detail is carried in Data.</summary>
    public class TableReadException : Exception
    {
        /// <summary>
        /// Replaces the base message entirely. With Data holding table = sales it reads "Reading
        /// the table failed. table: sales"; with Data empty it is just the title.
        /// </summary>
        public override string Message { get { return DataMessage("Reading the table failed.", Data); } }

        /// <summary>
        /// Internal so that the write exception can reuse it. Entries appear in the order the
        /// dictionary enumerates them, each as a space, the key, a colon and the value.
        /// </summary>
        internal static string DataMessage(string Title, IDictionary Data)
        {
            StringBuilder sb = new StringBuilder(Title);
            // A null value adds nothing after the colon, since string concatenation treats null as
            // empty; otherwise the key's and value's ToString supply the text.
            foreach (DictionaryEntry d in Data) sb.Append(" " + d.Key + ": " + d.Value);
            return sb.ToString();
        }
    }

    /// <summary>Database write failure; its detail is carried in Data.</summary>
    public class TableWriteException : Exception
    {
        /// <summary>
        /// Differs from the read exception only in its title, so both render Data identically.
        /// </summary>
        public override string Message { get { return TableReadException.DataMessage("Writing the table failed.", Data); } }
    }
}

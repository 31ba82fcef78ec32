/*
 * Static helpers for the table model. The code builds the Cartesian product of per-attribute value
 * sets as a matrix, compares and validates strings with regular expressions, and splits delimited
 * text. It also aggregates key-figure vectors, wraps scalar arithmetic and rounding, and projects
 * a MatrixTable onto the columns of a TableFields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace NorviMex
{
    /// <summary>
    /// Вспомогательные классы (расширения) различных типов и классов 
    /// </summary>
    public sealed class Utility
    {
        /// <summary>
        /// Returns one row per combination of values, one column per attribute in Attributes order.
        /// The row count is the product of set sizes: sets of sizes 2 and 3 give 6 rows and 2
        /// columns. Every attribute needs a non-empty set in ValueSets.
        /// </summary>
        internal static Matrix<Tval> ValueSetsToCombinations<Tkey, Tval>(Dictionary<Tkey, Vector<Tval>> ValueSets, Vector<Tkey> Attributes)
         {
           if(Attributes.toArray == null) throw new VectorEmptyException();
           NumVector maxmxvect = new NumVector (Attributes.nLength);
           int i = 0;
           int nCombination = 1;

           for(i = 0; i < Attributes.nLength; i++)
           {
             if (ValueSets.ContainsKey(Attributes[i]) == false) throw new DictionaryDoesNotContainKey();
             if (ValueSets[Attributes[i]].IsEmpty == true) throw new VectorEmptyException();
             // Stores the highest valid index of each set, which bounds that digit of the counter.
             maxmxvect[i] = ValueSets[Attributes[i]].nLength-1;
             // The product is an int, so very large sets can exceed its range.
             nCombination *= maxmxvect[i]+1;
           }
           Matrix<Tval> tbl = new Matrix<Tval> (nCombination, Attributes.nLength);

           NumVector counter = new NumVector();
           bool finished = false;


           i = 0;
           while(i < nCombination)
           {
             // The counter is advanced once before each row, and its j-th entry indexes the value
             // set of attribute j.
             NumVector.IncrementMDCounter(ref counter, maxmxvect, out finished);
             for (int j = 0; j < Attributes.nLength; j++)
             {
               Tkey VARIABLE = Attributes[j];
               int f1_num_value = counter[j];
               tbl[i, j] = ValueSets[VARIABLE][f1_num_value];
             }

             i++;
           }
           return tbl;

       }


        /// <summary>
        /// Integer form: casts the attribute vector to Vector&lt;int&gt; and wraps the result in a
        /// NumMatrix.
        /// </summary>
        internal static NumMatrix ValueSetsToCombinations(Dictionary<int, Vector<int>> ValueSets, NumVector Attributes)
        {
            Matrix<int> mtrx = ValueSetsToCombinations<int, int>(ValueSets, (Vector<int>)Attributes);
            return new NumMatrix(mtrx.toArray);
        }


        /// <summary>
        /// Returns -1, 0 or 1 by the sign of x - y.
        /// </summary>
        internal static int ComparePair(int x, int y)
        {
            if (x == y) return 0;
            if (x > y) return 1;
            return -1;
        }

        internal static int ComparePair(string x, string y)
        {
            if (String.Compare(x, y) == 0) return 0;
            if (String.Compare(x, y) == 1) return 1;
            return -1;
        }


        /// <summary>
        /// Accepts unsigned digits with an optional dot and fraction: "12.5" and "7" pass, "-3",
        /// ".5" and "1e3" fail. \d also matches non-ASCII Unicode digits.
        /// </summary>
        internal static bool CheckIfDecimalNumber(string str)
        {
            string pat1 = @"^\d+\.\d+$";
            string pat2 = @"^\d+$";

            return Regex.IsMatch(str, pat1) || Regex.IsMatch(str, pat2);
        }

        internal static bool CheckIfIntegerNumber(string str)
        {
            // Only unsigned digit strings pass: "007" passes, "-1" fails.
            string pat1 = @"^\d+$";
            return Regex.IsMatch(str, pat1) || str == "0";
        }

        internal static bool CheckIfProperFieldName(string str)
        {
            // \w covers letters, digits and underscore, so "my_field1" passes and "my field"
            // fails.
            string patern1 = @"^\w+$";
            return Regex.IsMatch(str, patern1);
        }

        internal static TextVector ParseDelimitedValues(string RawStr, string Delimiter = ",")
        {
            
            // Escaping with a backslash makes a one-character delimiter such as "|" or "."
            // literal.
            string greed  = @"(\" + Delimiter + @"((?!""[^""]*"")|(?!'[^']*').))";

            // A string with no delimiter in it never matches, so single values throw
            // StringDoesNotMatchPattern.
            if (Regex.IsMatch(RawStr, greed) == false)
            {
                throw new StringDoesNotMatchPattern();
            }

            List<string> list_ans = new List<string>();
            // Splits on every delimiter, including ones inside quotes.
            foreach (var vs in Regex.Split(RawStr, @"\" + Delimiter))
            {
                // Strips spaces, tabs and quote characters from both ends of each piece: "\"a\",
                // 'b' ,c" gives a, b, c.
                list_ans.Add(Regex.Replace(vs, @"^[ \t""']+|[ \t""']+$", ""));
            }

            return new TextVector(list_ans.ToArray());
        }

        internal static string TrimWhiteSpaces(string RawStr)
        {
            if (RawStr == null || RawStr == "") return RawStr;

            // Trims only space characters; tabs and line breaks stay.
            return Regex.Replace(Regex.Replace(RawStr, @"^[ ]+", ""), @"[ ]+$", "");
        }

        internal static void ReportError(string Message )
        {
        }

        /// <summary>
        /// Суммирование ключевых фигур
        /// </summary>      
        public static double Aggregate_Sum(KeyVector V)
        {
            // Sum of an empty vector is 0.
            return V.toArray.Sum();
        }

        /// <summary>
        /// Минимизация ключевой фигуры
        /// </summary>       
        public static double Aggregate_Min(KeyVector V)
        {
            // Min, Max and Average throw InvalidOperationException on an empty vector.
            return V.toArray.Min();
        }

        /// <summary>
        /// Максимизация ключевой фигуры
        /// </summary>       
        public static double Aggregate_Max(KeyVector V)
        {
            return V.toArray.Max();
        }

        /// <summary>
        /// Вычисление ключевой фигуры как среднего арифметического набора ключевых фигур
        /// </summary>      
        public static double Aggregate_Avg(KeyVector V)
        {
            return V.toArray.Average();
        }

        #region scalar operations
        internal static double ScalarAdd(double x1, double x2)
        {
            return x1 + x2;
        }

        internal static double ScalarSubtract(double x1, double x2)
        {
            return x1 - x2;
        }

        internal static double ScalarMultiply(double x1, double x2)
        {
            return x1 * x2;
        }


        /// <summary>
        /// With doubles, x2 = 0 yields Infinity or NaN rather than an exception.
        /// </summary>
        internal static double ScalarDivide(double x1, double x2)
        {
            try
            {
                return x1 / x2;
            }
            catch (Exception exc)
            {
                ReportError(exc.Message);
                throw exc;
            }
        }

         /// <summary>
        /// Округление числа
        /// 
        /// </summary>
        public static double Round(double x, params object[] OtherParameters)
        {
            // The first extra parameter gives the number of decimals: Round(3.14159, 2) gives
            // 3.14. A double count is converted with Convert.ToInt32, which rounds half to even,
            // so 2.5 becomes 2. Math.Round throws for counts below 0 or above 15.
            if (OtherParameters == null || OtherParameters.Length == 0) throw new Exception("OtherParameters do not include rounding accuracy");
            if (((OtherParameters[0] is int) || (OtherParameters[0] is double) || (OtherParameters[0] is decimal)) == false) throw new Exception("OP parameter must be integer number");
            int n = Convert.ToInt32(OtherParameters[0]);
            return Math.Round(x, n);
        }


        internal static double AddTwoKeyFigures(KeyVector KeyFigValues, MatrixTable[] Parameters) 
        {
            // Requires exactly two values; Parameters is not read.
            if (KeyFigValues.IsEmpty || KeyFigValues.nLength != 2) throw new ImproperVectorLengthException();
            return KeyFigValues[0] + KeyFigValues[1];
        }

        #endregion


        #region tables
        
        internal static MatrixTable ColumnPartition(MatrixTable InputTbl, TableFields OutputTblFields, params object[] OtherParameters)
        {
            // An empty input gives a new empty table; otherwise only input columns also named in
            // OutputTblFields are kept.
            if (InputTbl.IsEmpty == true) return new MatrixTable();
            TextVector c1 = TextVector.Intersection(InputTbl.ColumnNames,
                                    OutputTblFields.ColumnNames);

            return InputTbl.SelectColumns(c1);
        }
        

        #endregion        
   

    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace NorviMex
{
  /// <summary>
  ///  A specialized version of the generic vector class which holds text values of type
  ///  <code>string</code>. (We call it "vector", even though it is really represented by an array.)
  ///  
  /// The represented "vector" then should behave as such: It contains a number of elements, you can
  /// access it by index, print all elements at once, perform set operations on it with another 
  /// vector, etc. 
  /// </summary>
  public class TextVector : Vector<string>
  { 
    /// <summary>
    /// Creates an empty TextVector.
    /// </summary>
    public TextVector() : base() { }

    public TextVector(int nLen) : base(nLen) { }

    internal TextVector(TextVector V) : base(V) { }

    /// <summary>
    /// Here we copy the given array, so if that is being modified afterwards, it will not affect 
    /// this vector.
    /// </summary>
    /// <param name="arr">The array containing the elements which we want to store in this vector</param>
    public TextVector(string[] arr) : base(arr) { }

    /// <summary>
    /// Creates a TextVector, with the first element being given as first parameter, and the 
    /// additional elements given as params in the constructor. Example:
    /// TextVector V = new TextVector("Element0", "Element1", "Element2");
    /// </summary>
    /// <param name="FirstElement"></param>
    /// <param name="Elements"></param>
    internal TextVector(String FirstElement, params String[] Elements)
    {
      // The params array is null when a caller passes null explicitly and empty when only
      // FirstElement is given; both cases give a one-element vector.
      int nAddLength;
      if (Elements == null || Elements.Length == 0)
        nAddLength = 0;
      else
        nAddLength = Elements.Length;

      V_in = new String[1 + nAddLength];

      V_in[0] = FirstElement;

      // Each element moves up one slot because slot 0 holds FirstElement. Example: ("a","b","c")
      // gives Elements of length 2 and V_in = {"a","b","c"}.
      for (int i = 0; i < nAddLength; i++)
        V_in[i + 1] = Elements[i];
    }

    public static TextVector CreateEmptyVector()
    {
      return new TextVector();
    }

    /// <summary>
    /// Creates a TextVector with the specified length, where each element has the same given 
    /// constant value. If not given, an empty string is assigned to each element.
    /// </summary>
    /// <param name="nLength">The length of the new vector which will be created</param>
    /// <param name="ConstantValue">
    /// A constant value which will be set for every element in the new vector. If not 
    /// specified, an empty string is assigned to each element.
    /// </param>
    /// <returns>The TextVector with elements all set to the specified constant value.</returns>
    public static TextVector CreateConstantVector(int nLength, string ConstantValue = "")
    {
      TextVector Vret = new TextVector(nLength);

      // Now set all coordinates to the constant value
      for (int i = 0; i < nLength; i++)
        Vret[i] = ConstantValue;

      return Vret;
    }

    /// <summary>
    /// Creates a Vector by concatenating the given elements into a new vector.
    /// </summary>
    /// <param name="Elements">
    /// Each one of these elements (sub-parameters) is then concatenated to each other into a vector.
    /// </param>
    /// <returns></returns>
    public static TextVector CreateVectorWithElements(params string[] Elements)
    {
      // A null or empty params array returns an empty vector rather than throwing.
      if (Elements == null || Elements.Length == 0)
        return new TextVector();

      // Elements are copied one by one into the new vector, so later changes to the caller's array
      // do not reach it.
      TextVector Vret = new TextVector(Elements.Length);

      for (int i = 0; i < Elements.Length; i++)
        Vret[i] = Elements[i];

      return Vret;
    }

    /// <summary>This function puts the elements of the array in one long string, each padded
    /// to a fixed width, and returns that string</summary>
    /// <param name="arr">An array of strings which will be printed after each other</param>
    /// <returns>The flattened vector, as output string</returns>
    internal static String FormatVector(String[] arr)
    {
      // Each element is right-aligned in a 13-character field. Example: "abc" becomes 10 spaces
      // followed by "abc". PadLeft never truncates, so a 20-character element is kept whole and
      // shifts every later column.
      int wordWidth = 13;
      // A null array prints as "EMPTY", while a null element prints as "EmPtY" padded to the field
      // width, so the two cases can be told apart.
      if (arr == null)
        return "EMPTY";

      int nLen = arr.Length;
      String s = "";
      for (int i = 0; i < nLen; i++)
      {
        String strNum;
        if (arr[i] == null)
          strNum = "EmPtY".PadLeft(wordWidth, ' ');
        else
          strNum = arr[i].PadLeft(wordWidth, ' ');

        s += strNum;
      }
      return s;
    }

    /// <summary>
    /// Prints all elements of the TextVector V into a single line string
    /// </summary>
    /// <param name="V">Any TextVector which we want to print as (long) string on one line</param>
    /// <returns>A string which can be printed to a Form or to the console and has the 
    /// vector printed on one line</returns>
    internal static String FormatVector(TextVector V)
    {
      return FormatVector(V.V_in);
    }

    /// <summary>
    /// Prints the TextVector as a string on a single line.
    /// </summary>
    /// <returns>A simple string of the TextVector which can be printed to a Form or console.</returns>
    public override string ToString()
    {
      return FormatVector(this.V_in);
    }

    /// <summary>
    /// Creates a copy of this TextVector and returns it as a new TextVector.
    /// </summary>
    /// <returns></returns>
    public TextVector Clone()
    {
      return new TextVector(this.V_in);
    }

    /// <summary>
    /// Returns a new vector holding the elements of V at the indices given in Vind.
    /// </summary>
    /// <param name="V"></param>
    /// <param name="Vind"></param>
    /// <returns></returns>
    public static TextVector SelectElements(TextVector V, NumVector Vind)
    {
      Vector<string> Vtemp = Vector<string>.Partition(V, Vind);
      return new TextVector(Vtemp.toArray);
    }

    /// <summary>
    /// Returns a new vector holding the elements of V at the indices given in Vind.
    /// </summary>
    /// <param name="V"></param>
    /// <param name="Vind"></param>
    /// <returns></returns>
    public static TextVector Partition(TextVector V, NumVector Vind)
    {
      Vector<string> Vtemp = Vector<string>.Partition(V, Vind);
      return new TextVector(Vtemp.toArray);
    }

    /// <summary>
    /// Obsolete alias; it forwards to SelectElements with this vector.
    /// </summary>
    [Obsolete]
    public TextVector Partition(NumVector Vind)
    {
      return SelectElements(this, Vind);
    }

    /// <summary>
    /// Returns a new vector holding the elements of this vector at the indices given in Vind.
    /// </summary>
    /// <param name="Vind"></param>
    /// <returns></returns>
    public TextVector SelectElements(NumVector Vind)
    {
      return SelectElements(this, Vind);
    }

    /// <summary>
    /// Creates a TextVector out of its input array.
    /// </summary>
    /// <param name="arr">The input array of strings which will be converted to a TextVector.</param>
    /// <returns>The TextVector where the input array is copied to its own array, referenced by "V_in".</returns>
    public static TextVector ArrayToVector(string[] arr)
    {
      Vector<string> Vtemp = Vector<string>.ArrayToVector(arr);
      return new TextVector(Vtemp.toArray);
    }

    /// <summary>
    /// Assigns the elements of V2 to the elements of V1 at the indices given in Vind, and
    /// returns the result as a new vector.
    /// </summary>
    /// <param name="V1">The vector whose elements are assigned</param>
    /// <param name="Vind">The indices for which the elements are assigned</param>
    /// <param name="V2">The vector from which the elements are assigned to the base</param>
    /// <returns></returns>
    public static TextVector AssignToPartition(TextVector V1, NumVector Vind, TextVector V2) { return new TextVector(Vector<string>.AssignToPartition(V1, Vind, V2).toArray); }

    /// <summary>
    /// Elements of the vector V1 whose index are listed in Vind are assigned the value x, and 
    /// the result is returned as a new vector.
    /// </summary>
    /// <param name="V1">The vector whose elements are assigned</param>
    /// <param name="Vind">The indices for which the elements are assigned</param>
    /// <param name="x">A value which is assigned to all elements of the partition</param>
    /// <returns></returns>
    public static TextVector AssignToPartition(TextVector V1, NumVector Vind, string x) { return new TextVector(Vector<string>.AssignToPartition(V1, Vind, x).toArray); }

    /// <summary>
    /// Returns a new vector with the elements of V in reverse order.
    /// </summary>
    /// <param name="V"></param>
    public static TextVector Reverse(TextVector V) { return new TextVector(Vector<string>.Reverse(V).toArray); }


    /// <summary>
    /// Returns a new vector with the elements of this vector in reverse order.
    /// </summary>
    /// <returns></returns>
    public TextVector Reverse() { return Reverse(this); }

    /// <summary>
    /// Returns a new vector with the elements of V sorted in the given order.
    /// </summary>
    /// <param name="V"></param>
    /// <param name="order"></param>
    /// <returns></returns>
    public static TextVector Sort(TextVector V, SortOrder order)
    {
      // Sort throws on a null or empty vector, unlike ToLowerLetters, which returns an empty one.
      if (V == null || V.IsEmpty) { throw new Exception("TextVector.Sort: TextVector can not be null or empty."); }

      // Sorting a clone leaves V unchanged. Array.Sort uses the default string comparer, which
      // compares by the current culture and places null elements first.
      String[] X = V.toArray.Clone() as String[];
      Array.Sort(X);
      // Descending is made by reversing the ascending result. Example: {"b","a","c"} sorts to
      // {"a","b","c"} and descending gives {"c","b","a"}.
      TextVector VsortedAscending = new TextVector(X);

      // the ascending, and default sort is given (no action needed)
      if (order == SortOrder.Descending)
        VsortedAscending = TextVector.Reverse(VsortedAscending);

      return VsortedAscending;
    }

    /// <summary>
    /// Returns a new vector with the elements of this vector sorted in the given order.
    /// </summary>
    /// <param name="order"></param>
    /// <returns></returns>
    public TextVector Sort(SortOrder order)
    {
      return Sort(this, order);
    }

    /// <summary>
    /// Turns a string vector into a vector of numbers, optionally sorting the strings 
    /// alphabetically first. Each distinct string gets its own number, starting with 1.
    /// </summary>
    /// <param name="V"></param>
    /// <param name="SortFirst"></param>
    /// <param name="DicStrToNum"></param>
    /// <param name="DicNumToStr"></param>
    /// <param name="NullReplacement"></param>
    /// <returns></returns>
    static internal NumVector ToNumbers(TextVector V, bool SortFirst, out Dictionary<string, int> DicStrToNum,
      out Dictionary<int, string> DicNumToStr, int NullReplacement = 0)
    {
      // Empty input throws before either dictionary is created, so no out dictionary is produced
      // on that path.
      if (V.V_in == null || V.IsEmpty)
        throw new Exception("String vector can not be null in TextVector.ToNumbers");

      // With SortFirst the codes follow alphabetical order and are then given to the caller's
      // elements. Example: {"b","a","b"} unsorted gives codes {1,2,1} with b→1, a→2; sorted it
      // gives {2,1,2} with a→1, b→2.
      TextVector Vorg = V;
      if (SortFirst)
        V = V.Sort(SortOrder.Ascending);

      DicStrToNum = new Dictionary<string, int>();
      DicNumToStr = new Dictionary<int, string>();

      // Codes start at 1, which keeps the default NullReplacement of 0 apart from every real code.
      // Null elements never enter either dictionary.
      int nDicCount = 0; // also stores the index in which row this string will be stored in the ordered output matrix
      NumVector Vret = new NumVector(V.nLength);

      for (int i = 0; i < V.nLength; i++)
      {
        if (V[i] == null)
          Vret[i] = NullReplacement;
        else
        {
          // A repeated string reuses the code it got on first appearance, so codes follow
          // first-appearance order and DicNumToStr is the exact inverse of DicStrToNum.
          if (DicStrToNum.ContainsKey(V[i]))
            Vret[i] = DicStrToNum[V[i]];
          else
          {
            nDicCount++;
            DicStrToNum[V[i]] = nDicCount;
            Vret[i] = nDicCount;
            DicNumToStr[nDicCount] = V[i];
          }
        }
      }

      return SortFirst ? ToNumbers(Vorg, DicStrToNum, NullReplacement) : Vret;
    }

    /// <summary>
    /// Same as the previous, but now the given dictionary is the dictionary which will
    /// be used for translating the elements of the vector into a numeric format.
    /// 
    /// The returned output dictionary maps the numbers used back into their corresponding words.
    /// </summary>
    /// <param name="V"></param>
    /// <param name="DicStrToNum"></param>
    /// <param name="DicNumToStr"></param>
    /// <param name="NullReplacement"></param>
    /// <returns></returns>
    static internal NumVector ToNumbers(TextVector V, Dictionary<string, int> DicStrToNum, out Dictionary<int, string> DicNumToStr,
      int NullReplacement = 0)
    {
      if (V == null || V.IsEmpty)
        throw new Exception("The given string array can not be null.");

      if (DicStrToNum == null)
        throw new Exception("The given dictionary which maps items to numerical values can not be null");

      // Only the codes actually met in V are added here, not the whole given dictionary. If two
      // strings share one code, the string seen last is the one kept.
      DicNumToStr = new Dictionary<int, string>();

      NumVector Vret = new NumVector(V.nLength);

      for (int i = 0; i < V.nLength; i++)
      {
        if (V[i] == null)
          Vret[i] = NullReplacement;
        else
        {
          // The first non-null string missing from the dictionary throws. Null elements never
          // throw; they get NullReplacement.
          if (DicStrToNum.ContainsKey(V[i]))
          {
            Vret[i] = DicStrToNum[V[i]];
            DicNumToStr[DicStrToNum[V[i]]] = V[i];
          }
          else
            throw new Exception("Could not find all items from the given input vector (string list) from the dictionary between items and values");
        }
      }

      return Vret;
    }

    /// <summary>
    /// Same as the previous, but now the given dictionary is the dictionary which will
    /// be used for translating the elements of the vector into a numeric format.
    /// </summary>
    /// <param name="V"></param>
    /// <param name="DicStrToNum"></param>
    /// <param name="NullReplacement"></param>
    /// <returns></returns>
    static internal NumVector ToNumbers(TextVector V, Dictionary<string, int> DicStrToNum, int NullReplacement = 0)
    {
      if (V == null || V.IsEmpty)
        throw new Exception("The given string array can not be null.");

      if (DicStrToNum == null)
        throw new Exception("The given dictionary which maps items to numerical values can not be null");

      // This overload returns no reverse dictionary; use the overload with DicNumToStr to map
      // codes back to strings.
      NumVector Vret = new NumVector(V.nLength);

      for (int i = 0; i < V.nLength; i++)
      {
        if (V[i] == null)
          Vret[i] = NullReplacement;
        else
        {
          if (DicStrToNum.ContainsKey(V[i]))
            Vret[i] = DicStrToNum[V[i]];
          else
            throw new Exception("Could not find all items from the given input vector (string list) from the dictionary between items and values");
        }
      }

      return Vret;
    }

    /// <summary>
    /// This is an interesting function, which takes in the vector of values V, and converts it into 
    /// a "sort of a" matrix.
    /// </summary>
    /// <param name="V"></param>
    /// <param name="FillOpt"></param>
    /// <param name="nRows"></param>
    /// <param name="nCols"></param>
    /// <returns></returns>
    public static TextMatrix VectorToMatrix(TextVector V, RowColDirection FillOpt, int nRows, int nCols)
    {
      return new TextMatrix(Vector<string>.ToMatrix(V, FillOpt, nRows, nCols).toArray);
    }

    /// <summary>
    /// This is an interesting function, which takes in the vector of values V, and converts it into 
    /// a "sort of a" matrix.
    /// </summary>
    /// <param name="FillOpt"></param>
    /// <param name="nRows"></param>
    /// <param name="nCols"></param>
    /// <returns></returns>
    public TextMatrix ToMatrix(RowColDirection FillOpt, int nRows, int nCols)
    {
      return VectorToMatrix(this, FillOpt, nRows, nCols);
    }

    /// <summary>
    /// This is an interesting function, which takes in the vector of values V, and converts it into 
    /// a "sort of a" matrix.
    /// </summary>
    /// <param name="V"></param>
    /// <param name="FillOpt"></param>
    /// <returns></returns>
    public static TextMatrix VectorToOneDimMatrix(TextVector V, RowColDirection FillOpt)
    {
      return new TextMatrix(Vector<string>.ToMatrix(V, FillOpt).toArray);
    }

    /// <summary>
    /// This is an interesting function, which takes in the vector of values V, and converts it into 
    /// a "sort of a" matrix.
    /// </summary>
    /// <param name="FillOpt"></param>
    /// <returns></returns>
    public TextMatrix ToOneDimMatrix(RowColDirection FillOpt)
    {
      return VectorToOneDimMatrix(this, FillOpt);
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////
    // VECTOR OPERATIONS:
    ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Finds the unique elements of a vector of strings V, and returns a vector with all those 
    /// unique elements.
    /// </summary>
    /// <param name="V"></param>
    /// <returns></returns>
    public static TextVector Unique(TextVector V)
    {
      return new TextVector(Vector<String>.Unique(V).toArray);
    }

    /// <summary>
    /// Finds the unique elements of this vector, and returns a vector with all those 
    /// unique elements.
    /// </summary>
    /// <returns></returns>
    public TextVector Unique()
    {
      // The instance version throws on an empty vector, while the static Unique passes it on to
      // Vector<String>.Unique without this check.
      if (IsEmpty)
        throw new Exception("The vector which calls the Unique function to find its unique elements is empty or null");

      return Unique(this);
    }

    /// <summary>
    /// Finds the unique elements of a vector of strings V, and returns a vector with all those 
    /// unique elements.
    /// </summary>
    /// <param name="Vin"></param>
    /// <param name="Vind"></param>
    /// <returns></returns>
    static internal TextVector Unique(TextVector Vin, out NumVector Vind)
    {
      return new TextVector(Vector<String>.Unique(Vin, out Vind).toArray);
    }

    /// <summary>
    /// Tells whether all elements of the vector V are unique.
    /// </summary>
    /// <returns></returns>
    public static bool IsUnique(TextVector V)
    {
      return Vector<String>.IsUnique(V);
    }

    /// <summary>
    /// Is an instance function (not static). Tells whether all elements of this vector are unique.
    /// </summary>
    /// <returns></returns>
    public bool IsUnique()
    {
      // As with Unique, only the instance version rejects an empty vector.
      if (IsEmpty)
        throw new Exception("The vector which calls the IsUnique function to find its unique elements is empty or null");

      return TextVector.IsUnique(this);
    }

    /// <summary>
    ///  Finds the union of two vectors V1 and V2.
    /// </summary>
    /// <param name="V1"></param>
    /// <param name="V2"></param>
    /// <returns></returns>
    public static TextVector Union(TextVector V1, TextVector V2)
    {
      Vector<string> Vu = Vector<string>.Union(V1, V2);

      // A null array from the base operation becomes a vector from the parameterless constructor,
      // so callers always get a TextVector object back. Intersection, SetDifference and Append
      // follow the same rule.
      if (Vu.toArray == null)
        return new TextVector();

      return new TextVector(Vu.toArray);
    }

    /// <summary>
    ///  Finds the intersection of two vectors V1 and V2: Vector of the elements that V1 and V2 have in common.
    /// </summary>
    /// <param name="V1"></param>
    /// <param name="V2"></param>
    /// <returns></returns>
    public static TextVector Intersection(TextVector V1, TextVector V2)
    {
      Vector<string> Vi = Vector<string>.Intersection(V1, V2);

      if (Vi.toArray == null)
        return new TextVector();

      return new TextVector(Vi.toArray);
    }

    /// <summary>
    ///  Finds the set difference V1 \ V2: Vector of the elements of V1 that are not in V2.
    /// </summary>
    /// <param name="V1"></param>
    /// <param name="V2"></param>
    /// <returns></returns>
    public static TextVector SetDifference(TextVector V1, TextVector V2)
    {
      Vector<string> Vsdif = Vector<string>.SetDifference(V1, V2);

      if (Vsdif.toArray == null)
        return new TextVector();

      return new TextVector(Vsdif.toArray);
    }

    /// <summary>
    /// Invokes an operation on each element of the vector by calling for each element the custom 
    /// method given in the function parameter (it can either call stat. class functions,
    /// instance functions or local functions).
    /// </summary>
    /// <param name="Vin"></param>
    /// <param name="Opr"></param>
    /// <returns></returns>
    public static TextVector OperationOnElements(TextVector Vin, OperationOnScalar<String> Opr)
    {
      if (Vin == null || Vin.IsEmpty) throw new Exception("TextVector.OperationOnElements: Can not operate empty or null TextVector");

      // Opr runs once per element in index order, and the result always has the same length as
      // Vin.
      TextVector Vret = new TextVector(Vin.nLength);

      for (int i = 0; i < Vin.nLength; i++)
        Vret[i] = Opr(Vin[i]);

      return Vret;
    }

    /// <summary>
    /// Appends V1 and V2 by concatenating them. The first V1.Count elements are from V1 and the 
    /// last V2.Count elements are from V2
    /// </summary>
    /// <param name="V1"></param>
    /// <param name="V2"></param>
    /// <returns></returns>

    public static TextVector Append(TextVector V1, TextVector V2)
    {
      Vector<string> Vret = Vector<string>.Append(V1, V2);

      if (Vret.toArray == null)
        return new TextVector();
      else
        return new TextVector(Vret.toArray);
    }

    /// <summary>
    /// Instance method for appending a given vector to this vector by concatenating
    /// them. The new vector will be a new instance.
    /// The first elements come from this vector and the last V2.Count elements come from V2.
    /// </summary>
    /// <param name="V2"></param>
    /// <returns>A new TextVector holding the elements of the two original vectors combined.</returns>
    public TextVector AppendVector(TextVector V2)
    {
      return TextVector.Append(this, V2);
    }

    /// <summary>
    /// Appends the given vectors to each other in the given order, so we will have 
    /// V0, V1, V2, ..., Vn concatenated into one vector.
    /// </summary>
    /// <param name="VecList"></param>
    /// <returns>A new TextVector of the same total length as the elements in the list of original vectors combined.</returns>
    public static TextVector AppendVectors(params TextVector[] VecList)
    {
      if (VecList == null || VecList.Length == 0)
        return new TextVector();

      // The loop starts from the first vector. Each pass builds a new vector from the running
      // result, so the copying grows with both the number and the size of the vectors.
      TextVector TempA = new TextVector(VecList[0]);

      for (int i = 1; i < VecList.Length; i++)
        TempA = TextVector.Append(TempA, VecList[i]);

      return TempA;
    }

    /// <summary>
    /// Obsolete duplicate of AppendVectors with the same behaviour.
    /// </summary>
    [Obsolete]
    public static TextVector Append(params TextVector[] VecList)
    {
      if (VecList == null || VecList.Length == 0)
        return new TextVector();

      TextVector TempA = new TextVector(VecList[0]);

      for (int i = 1; i < VecList.Length; i++)
        TempA = TextVector.Append(TempA, VecList[i]);

      return TempA;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////
    // COMPARISON METHODS:
    ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Tells whether the vectors V1 and V2 match each other. If JokerMatchesAllValues is true,
    /// the JokerValue matches any value.
    /// </summary>
    /// <param name="V1"></param>
    /// <param name="V2"></param>
    /// <param name="JokerMatchesAllValues"></param>
    /// <param name="JokerValue"></param>
    static internal bool Match(TextVector V1, TextVector V2, bool JokerMatchesAllValues, string JokerValue = "all")
    {
      // The default joker here is lowercase "all", while IfValueFoundInSet and IfValuesFoundInSets
      // default to "ALL".
      return Vector<string>.Match<String>(V1, V2, JokerMatchesAllValues, JokerValue);
    }

    /// <summary>
    /// Finds the indices and values of the given vector whose elements fulfil the given 
    /// comparison with the search value.
    /// </summary>
    /// <param name="Vin"></param>
    /// <param name="comp"></param>
    /// <param name="SearchValue"></param>
    /// <param name="Vind"></param>
    /// <param name="Vval"></param>
    /// <param name="IfFound"></param>
    public static void FindElements(TextVector Vin, ComparisonOption comp, String SearchValue,
      out NumVector Vind, out TextVector Vval, out bool IfFound)
    {
      if (Vin == null || Vin.IsEmpty)
        throw new Exception("Error: TextVector.FindElements: " + "Input vector should not be an empty vector or a null vector");

      IfFound = false;

      List<int> indices = new List<int>();
      List<String> values = new List<String>();

      switch (comp)
      {
        case ComparisonOption.Equal:

          for (int i = 0; i < Vin.nLength; i++)
          {
            // Equal and NotEqual use string ==, an ordinal comparison that also works for null
            // elements and a null SearchValue.
            if (Vin[i] == SearchValue)
            {
              indices.Add(i);
              values.Add(Vin[i]);
            }
          }
          break;

        case ComparisonOption.NotEqual:

          for (int i = 0; i < Vin.nLength; i++)
          {
            if (Vin[i] != SearchValue)
            {
              indices.Add(i);
              values.Add(Vin[i]);
            }
          }
          break;

        // The ordering options call CompareTo on each element, which compares by the current
        // culture and needs the element to be non-null. A null SearchValue counts as smaller than
        // any string.
        case ComparisonOption.Larger:

          for (int i = 0; i < Vin.nLength; i++)
          {
            if (Vin[i].CompareTo(SearchValue) > 0)
            {
              indices.Add(i);
              values.Add(Vin[i]);
            }
          }
          break;

        case ComparisonOption.Smaller:

          for (int i = 0; i < Vin.nLength; i++)
          {
            if (Vin[i].CompareTo(SearchValue) < 0)
            {
              indices.Add(i);
              values.Add(Vin[i]);
            }
          }
          break;

        case ComparisonOption.LargerOrEqual:

          for (int i = 0; i < Vin.nLength; i++)
          {
            if (Vin[i].CompareTo(SearchValue) >= 0)
            {
              indices.Add(i);
              values.Add(Vin[i]);
            }
          }
          break;

        case ComparisonOption.SmallerOrEqual:

          for (int i = 0; i < Vin.nLength; i++)
          {
            if (Vin[i].CompareTo(SearchValue) <= 0)
            {
              indices.Add(i);
              values.Add(Vin[i]);
            }
          }
          break;

        default:
          throw new Exception("Error: TextMatrix.FindElements: Comparison option is not recognized in the comparison switch in FindElements");
      }

      // When nothing matches, the outputs are empty vectors rather than null, and IfFound stays
      // false.
      if (indices.Count() > 0)
      {
        IfFound = true;
        Vind = new NumVector(indices.ToArray());
        Vval = new TextVector(values.ToArray());
      }
      else
      {
        Vind = new NumVector();
        Vval = new TextVector();
      }

    }

    /// <summary>
    /// Goes the values over. Each value has an individual set, and the check stops when the 
    /// first value is not found in its set. If all values are found in their corresponding sets,
    /// returns true, otherwise false.
    /// </summary>
    /// <param name="Vals"></param>
    /// <param name="Sets"></param>
    /// <param name="NullReplacement"></param>
    /// <returns></returns>
    static internal bool IfValuesFoundInSets(TextVector Vals, TextVector[] Sets, string NullReplacement = "ALL")
    {
      if (Vals == null || Vals.IsEmpty) { throw new Exception("TextVector.IfValuesFoundInSets: TextVector can not be null or empty."); }
      if (Sets == null || Sets.Length < 1) { throw new Exception("TextVector.IfValuesFoundInSets: Sets array can not be null or empty."); }
      // Sets[i] is the set for Vals[i], so the two lengths must be equal.
      if (Sets.Length != Vals.nLength) { throw new Exception("TextVector.IfValuesFoundInSets: Length of values must equal to the length of sets."); }

      bool IfFound;
      for (int i = 0; i < Vals.nLength; i++)
      {
        // The loop stops at the first value not found, so later sets are not checked.
        IfFound = IfValueFoundInSet(Vals[i], Sets[i], NullReplacement);
        if (!IfFound) return false;
      }
      return true;
    }


    /// <summary>
    /// Returns true if Val is found in the Set, or if the first element of the Set equals 
    /// NullReplacement; returns false for a null or empty Set.
    /// </summary>
    /// <param name="Val"></param>
    /// <param name="Set"></param>
    /// <param name="NullReplacement"></param>
    /// <returns></returns>
    public static bool IfValueFoundInSet(string Val, TextVector Set, string NullReplacement = "ALL")
    {
      // A null or empty set never matches, even when Val is null.
      if (Set == null || Set.IsEmpty) return false;

      // Only the first element is checked for the wildcard; NullReplacement in a later position is
      // compared like any other value. With the default, the set {"ALL"} matches every value,
      // including null.
      if (Set[0] == NullReplacement) return true;

      // String == is an ordinal, case-sensitive comparison.
      for (int k = 0; k < Set.nLength; k++)
        if (Set[k] == Val)
          return true;

      return false;
    }

    ////////////////////////////////////////////////////////////////////////////////////////////
    // String operations
    ////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Applies the ToLower() function to all strings in the vector and returns a new vector with
    /// the converted elements.
    /// </summary>
    /// <param name="V"></param>
    /// <returns></returns>
    public static TextVector ToLowerLetters(TextVector V)
    {
      // Null or empty input returns an empty vector instead of throwing.
      if (V == null || V.IsEmpty) return new TextVector();

      TextVector Vout = new TextVector(V.nLength);

      for (int i = 0; i < V.nLength; i++)
      {
        // ToLower uses the current culture, so the result depends on the thread culture. Every
        // element must be non-null.
        Vout[i] = V[i].ToLower();
      }

      return Vout;
    }




  }                                                                                                                                            // End of region TextVector
}

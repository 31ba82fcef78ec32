/*
 * Adds derived columns to a MatrixTable and cuts tables down by rows or columns, all as methods
 * marked Obsolete. Each aggregation works the same way: rows are grouped by a reference attribute
 * column, a key figure is aggregated per group, and the result is written back to every row as a
 * new key-figure column. The hierarchy variants first call InsertRelatedAttribute_defect to pull
 * the reference attribute from a hierarchy table into this table. AggregateKey_B builds that
 * hierarchy table from the metadata and then calls the four-argument Aggregate. Most failures do
 * not throw: they set IfSuccess to false and an ERROR text in Warnings, and return a new
 * MatrixTable built from this table.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace NorviMex
{
    public sealed partial class MatrixTable
    {
        /// <summary>
        /// Groups rows by RefAttribute, which must be a text, date or integer attribute of this
        /// table, and aggregates InputKeyFigName within each group using AggrOpt. The result is
        /// written to OutputKeyFigName, which must not exist in this table yet but must be a
        /// KeyFigure in the metadata. Text reference columns go through the TextVector helpers;
        /// date and integer columns are read as numeric columns. The input table is not changed:
        /// the return value is this table with the new column appended.
        /// </summary>
        [Obsolete()]
        internal MatrixTable AggregateSelectedKeyFigure_X(string RefAttribute, string InputKeyFigName, string OutputKeyFigName,
                                                          AggregateOption AggrOpt, out bool IfSuccess, out string Warnings)
        {
            // The out parameters are set first, so every early return leaves IfSuccess false
            // unless a later step sets it.
            IfSuccess = false;
            MatrixTable OutTable = new MatrixTable();
            Warnings = "";

            FieldType reftype;
            reftype = GetFieldType(RefAttribute);

            switch (reftype)
            {
                case FieldType.TextAttribute: break;
                case FieldType.DateAttribute: break;
                case FieldType.IntegerAttribute: break;
                default:
                    Warnings = "ERROR: 参照属性列の特定に失敗しました．";
                    return new MatrixTable(this);
            }

            FieldType keytype;
            keytype = GetFieldType(InputKeyFigName);

            if (keytype != FieldType.KeyFigure)
            {
                Warnings = "ERROR: 指定したキー数値型フィールドが定義されていません．";
                return new MatrixTable(this);
            }

            if (IfFieldExists(OutputKeyFigName))
            {
                Warnings = "ERROR: 存在する数値型ベクトル" + OutputKeyFigName + "名は入力できません．";
                return new MatrixTable(this);
            }

            // This check asks metaData rather than the table, because the output name was just
            // confirmed absent from the table's own fields.
            keytype = metaData.GetFieldType(OutputKeyFigName);
            if (keytype!= FieldType.KeyFigure)
            {
                Warnings = "ERROR: 出力ベクトルはメタデータにあらかじめ定義しておく必要があります．";
                return new MatrixTable(this);
            }

            KeyVector TarColumn;
            // The input key figure column is read before the branch, because both branches only
            // produce UniqueKeyIdxs, the group index for each row.
            TarColumn = GetColumnKeyFigure_sec(InputKeyFigName);

            NumVector aryIDs, UniqueKeyIdxs;
            bool IfMultipleValues;

            if (reftype == FieldType.TextAttribute)
            {
                TextVector refcolumn;
                TextVector aryUniqueRefVectors;
                refcolumn = GetColumnTextAttribute_sec(RefAttribute);
                // Unique gives the distinct reference values, and FindIndices then maps each row
                // back to the position of its value. For example, if rows hold x, y, x, then rows
                // 0 and 2 share one index.
                aryUniqueRefVectors = TextVector.Unique(refcolumn, out aryIDs);
                TextVector.FindIndices(refcolumn, aryUniqueRefVectors, out UniqueKeyIdxs, out IfMultipleValues);
            }
            else
            {
                NumVector refcolumn, aryUniqueRefVectors;
                refcolumn = GetColumnNumericAttribute_sec(RefAttribute);
                aryUniqueRefVectors = NumVector.Unique(refcolumn, out aryIDs);
                NumVector.FindIndices(refcolumn, aryUniqueRefVectors, out UniqueKeyIdxs, out IfMultipleValues);
            }

            //すべてのUniqueKeyIdxsは '-1' 以上の値であることが保証されている．
            KeyVector OutTableColumn = KeyVector.SelectElements(KeyVector.Aggregate(TarColumn, UniqueKeyIdxs, AggrOpt), UniqueKeyIdxs);
            // OutTableColumn holds, for each row, the aggregated entry picked by that row's group
            // index, so rows 0 and 2 in the example above get the same value. Here it becomes a
            // one-column key matrix so AppendColumns can join it to this table.
            KeyMatrix OutKeyData = KeyVector.VectorToOneDimMatrix(OutTableColumn, RowColDirection.ColByCol);

            TableFields OutTableFields =
                new TableFields(new TextVector(), new TextVector(), new TextVector(OutputKeyFigName), this.metaData);

            OutTable = AppendColumns(new MatrixTable(OutTableFields, new TextMatrix(), new NumMatrix(), OutKeyData));
            Warnings = "SUCCEED: 局所変数OutTableが指定させた値を列に持つデータを返しています．";
            IfSuccess = true;

            return OutTable;
        }

        //最上位のポインタと右端のポインタは同一である．
        //下位水準のIDポインタが検索対象の時:
        //カレントテーブルのそのポインタに対応するIDをヒエラルキーテーブルで参照し，右端ポインタのIndex配列を探索し最上位テーブルの右端ポインタ（最上位階層にも関連属性がある場合）を返す．
        //もし，右端ポインタがカレントテーブルに見つかった場合，階層構造として問題があるため，エラー終了する．
        //もし，右端ポインタがカレントテーブルに適した型の列にまだ存在しないなら，もとのテーブルの全要素に，最上位階層のID，右端ポインタを追加して返す．
        [Obsolete()]
        internal MatrixTable InsertRelatedAttribute_defect(string RelatedAttribute, MatrixTable HierarchyTable,
                                                   out bool IfSuccess, out string Warnings)
        {
            // Adds RelatedAttribute to this table as a new text or integer column, with values
            // looked up row by row in HierarchyTable. Both tables must share one metaData, or the
            // method throws. The pointer column is the field shared by both tables that lies
            // furthest right in the hierarchy's field list of the same type. Each source row's
            // pointer value is matched to a hierarchy row, and that row's RelatedAttribute value
            // is copied.
            IfSuccess = false;
            MatrixTable OutTable = new MatrixTable();
            Warnings = "";

            FieldType aimtype;

            if (this.metaData != HierarchyTable.metaData) { throw new DifferentMetaDataException(); }
            if (RelatedAttribute == null || RelatedAttribute == "")
            {
                Warnings = "ERROR: 荷クエリ対象となる属性が定義されていません．";
                return new MatrixTable(this);
            }
            if (HierarchyTable.IsEmpty)
            {
                Warnings = "ERROR[KRNR]: 引数指定されたMatrixTableは空です．";
                return new MatrixTable(this);
            }

            aimtype = metaData.GetFieldType(RelatedAttribute);

            // RelatedAttribute must be a defined attribute in the metadata, not a key figure;
            // later lookups assume an attribute column.
            if (aimtype == FieldType.Undefined || aimtype == FieldType.KeyFigure)
            {
                Warnings = "ERROR: " + RelatedAttribute + "フィールドはメタデータに定義されていません．";
                return new MatrixTable(this);
            }

            TextVector SourceTextFieldNames, SrcNumFieldnames, SrcKeyFieldnames;
            this.GetFieldNames(out SourceTextFieldNames, out SrcNumFieldnames, out SrcKeyFieldnames);

            if (SourceTextFieldNames.IsEmpty && SrcNumFieldnames.IsEmpty)
            {
                Warnings = "ERROR: this MatrixTable has no either text or numeric attribute list.";
                return new MatrixTable(this);
            }

            aimtype = this.GetFieldType(RelatedAttribute);

            // If this table already has the column, the method reports success with an unchanged
            // table, so Aggregate callers continue with the existing column instead of stopping.
            if (aimtype != FieldType.Undefined)
            {
                Warnings = "ERROR[KRNR]: 指定されたRelatedAttribute列はすでに属性列として存在している．"
                         + "当メソッドでは，重複列を含むテーブルを返さないので，"
                         + "列名を変更してから，本メソッドを実行してください．";
                //テーブルに変化がないので成功として値を戻す．
                IfSuccess = true;
                return new MatrixTable(this);
            }

            aimtype = HierarchyTable.GetFieldType(RelatedAttribute);

            // The type in HierarchyTable decides which branch runs: text fields are matched
            // against text fields, and integer fields against numeric fields.
            if (aimtype != FieldType.TextAttribute && aimtype != FieldType.IntegerAttribute)
            {
                Warnings = "ERROR[PYO4HR]: 指定されたRelatedAttribute列が存在しない，"
                         + "またはヒエラルキーテーブルあるいは，ソーステーブルのいい，いずれかにテキスト型属性列がない．";
                return new MatrixTable(this);
            }

            TextVector SrchTextFieldNames, SrchNumFieldnames, SrchKeyFieldnames;
            HierarchyTable.GetFieldNames(out SrchTextFieldNames, out SrchNumFieldnames, out SrchKeyFieldnames);

            bool IfFound, IfFoundElement;

            //InsertRelatedAttribute（ソーステーブルとヒエラルキーテーブルに関連属性列が挿入されている．）
            if (aimtype == FieldType.TextAttribute)
            {
                //カレントテーブルの全テキスト属性列からヒエラルキーテーブルの各ステージのIDを検索する．
                NumVector SrcTPositions = TextVector.FindElementsInSet(SourceTextFieldNames, SrchTextFieldNames, out IfFound);
                //どんなにUniqueなレコードの集合でも，最上位の列は等しくなるので，最上位階層のポインタは見つからないはずである．
                if (SrcTPositions.IsEmpty)
                {
                    Warnings = "ERROR[OLLALAKLR]: ヒエラルキーテーブルに他の属性と共通する属性がひとつもない．";
                    return new MatrixTable(this);
                }

                // The largest shared position is used as the pointer column. For example, if the
                // shared fields sit at hierarchy positions 0, 2 and 3, the pointer is the field at
                // position 3.
                int SupPointerPosition = System.Linq.Enumerable.Max(SrcTPositions.toArray);

                int PointerColPos = TextVector.FindElementInSet(RelatedAttribute, SrchTextFieldNames, out IfFoundElement);

                //左端が下層基準列で右端に行くほど上位の基準列となるように並んでいることが保証されている．
                if (PointerColPos >= SupPointerPosition)
                {
                    Warnings = "ERROR[KTRE]: 指定された参照属性列は右端に行くほど上位の基準列となる"
                             + "必然性がないことが指摘できる．例えば，「1丁目」という属性が存在した場合，「2区」.ならば右を参照しない．"
                             + "関連する属性が上に存在することをスキーマが保証していない．";
                    return new MatrixTable(this);
                }

                //ヒエラルキーテーブルの右端ポインタの列名を検索する．
                string UpperPointerTitle = SrchTextFieldNames[SupPointerPosition];
                //カレントテーブルの右端ポインタ（別名「元のポインタ列」）の位置を探索する．
                int SrcPointerPosition = TextVector.FindElementInSet(UpperPointerTitle, SourceTextFieldNames, out IfFoundElement);

                //ここで，重要な点は，SourcePointerTable は検索対象列であるという点である．
                TextMatrix SourcePointerTable = textAttribMatrix;
                TextVector SourcePointerVector = TextMatrix.ToVector(SourcePointerTable, MatrixAlignment.nVertical, SrcPointerPosition);

                //ヒエラルキーテーブルには，2行目以降にデータが格納されていることが保証されている．
                TextMatrix SearchPointerTable = HierarchyTable.textAttribMatrix;
                TextVector SearchingPointerVector = TextMatrix.ToVector(SearchPointerTable, MatrixAlignment.nVertical, SupPointerPosition);
                TextVector SearchKeyVector = TextMatrix.ToVector(SearchPointerTable, MatrixAlignment.nVertical, PointerColPos);

                //最上位のポインタ列を取り出す．
                NumVector RefKeyIndices;
                // RefKeyIndices gives, for each source row, the hierarchy row whose pointer value
                // matches it. IfFound false ends the method before any column is built.
                TextVector.FindIndices(SourcePointerVector, SearchingPointerVector, out RefKeyIndices, out IfFound);

                if (!IfFound)
                {
                    Warnings = "ERROR[U3KYR]: 左端属性列とテキスト改名をポインタとする最上位階層ポインタの検索に失敗しました．";
                    return new MatrixTable(this);
                }

                // One related value is picked per source row, so the new column has the same row
                // count as textAttribMatrix.
                TextVector InsertingKeyVector = TextVector.SelectElements(SearchKeyVector, RefKeyIndices);

                // The new column is appended on the right of the text matrix, and
                // NewTextFieldNames appends the name on the right too, so names and columns stay
                // in step.
                TextMatrix NewTextTable = new TextMatrix(TextMatrix.AppendMatrix(textAttribMatrix,
                                          TextVector.VectorToOneDimMatrix(InsertingKeyVector, RowColDirection.ColByCol),
                                          MatrixAlignment.nHorizontal).toArray);

                TextVector NewTextFieldNames = TextVector.Append(SourceTextFieldNames, new TextVector(RelatedAttribute));

                TableFields OutFields = new TableFields(NewTextFieldNames, SrcNumFieldnames, SrcKeyFieldnames, this.metaData);

                // Only the text side changes here. numAttribMatrix and keyFigMatrix are passed through as
                // they are.
                OutTable = new MatrixTable(OutFields, NewTextTable, numAttribMatrix, keyFigMatrix);
            }

            //InsertRelatedAttribute_sec（整数値属性列のインサート）
            if (aimtype == FieldType.IntegerAttribute)
            {
                // This branch mirrors the text branch, but every step uses the numeric field names
                // and numAttribMatrix instead.
                NumVector SrcTPositions = TextVector.FindElementsInSet(SrcNumFieldnames, SrchNumFieldnames, out IfFound);
                if (SrcTPositions.IsEmpty)
                {
                    Warnings = "ERROR[KOHT]: ヒエラルキーテーブルに他の属性と共通する属性がひとつもない．";
                    return new MatrixTable(this);
                }

                int SupPointerPosition = System.Linq.Enumerable.Max(SrcTPositions.toArray);

                int RefColPos = TextVector.FindElementInSet(RelatedAttribute, SrchNumFieldnames, out IfFoundElement);

                // This is the same left-of-pointer rule as in the text branch, checked against the
                // numeric field positions.
                if (RefColPos >= SupPointerPosition)
                {
                    Warnings = "ERROR[KTRE]: 指定された参照属性列は右端に行くほど上位の基準列となる"
                             + "必然性がないことが指摘できる．例えば，「1丁目」という属性が存在した場合，「2区」.ならば右を参照しない．"
                             + "関連する属性が上に存在することをスキーマが保証していない．";
                    return new MatrixTable(this);
                }

                string UpperPointerTitle = SrchNumFieldnames[SupPointerPosition];

                int SrcPointerPosition = TextVector.FindElementInSet(UpperPointerTitle, SrcNumFieldnames, out IfFoundElement);

                NumMatrix SourcePointerTable = this.numAttribMatrix;
                NumVector SourcePointerVector = NumMatrix.ToVector(SourcePointerTable, MatrixAlignment.nVertical, SrcPointerPosition);

                NumMatrix SearchPointerTable = HierarchyTable.numAttribMatrix;
                NumVector SearchingPointerVector = NumMatrix.ToVector(SearchPointerTable, MatrixAlignment.nVertical, SupPointerPosition);
                NumVector SearchKeyVector = NumMatrix.ToVector(SearchPointerTable, MatrixAlignment.nVertical, RefColPos);

                //最上位のポインタ列を取り出す．
                NumVector RefKeyIndices;
                NumVector.FindIndices(SourcePointerVector, SearchingPointerVector, out RefKeyIndices, out IfFound);

                if (!IfFound)
                {
                    Warnings = "ERROR[U3KYR]: 左端属性列とテキスト改名をポインタとする最上位階層ポインタの検索に失敗しました．";
                    return new MatrixTable(this);
                }

                NumVector InsertingKeyVector = NumVector.SelectElements(SearchKeyVector, RefKeyIndices);

                NumMatrix NewNumericTable = new NumMatrix(NumMatrix.AppendMatrix(numAttribMatrix, NumVector.VectorToOneDimMatrix(InsertingKeyVector, RowColDirection.ColByCol),
                                                          MatrixAlignment.nHorizontal).toArray);

                TextVector NewNumFieldNames = TextVector.Append(SrcNumFieldnames, new TextVector(RelatedAttribute));

                TableFields OutFields = new TableFields(SourceTextFieldNames, NewNumFieldNames, SrcKeyFieldnames, this.metaData);

                // Only the numeric side changes here. textAttribMatrix and keyFigMatrix are passed through
                // as they are.
                OutTable = new MatrixTable(OutFields, textAttribMatrix, NewNumericTable, keyFigMatrix);
            }

            // Reaching here means one of the two branches assigned OutTable, since aimtype was
            // limited to text or integer at the earlier check.
            Warnings = "SUCCEED: 更新されたMatrixTableが戻り値になっています．";
            IfSuccess = true;
            return OutTable;
        }

        //ソーステーブル，ヒエラルキーテーブルいずれにもあるフィールド（リストとする．）でテーブルを切り出し，同じIDによるキー数値の積算値とそれに要素数を求める．
        [Obsolete()]
        internal MatrixTable Aggregate(string RefAttribute, MatrixTable HierarchyTable,
                                       Dictionary<string, AggregateOption> AggrOptPerKeyFig,
                                       out bool IfSuccess, out string Warnings)
        {
            // Adds RefAttribute from HierarchyTable, drops the hierarchy fields above it from the
            // column list, and aggregates every key figure over the remaining attribute columns.
            // Each key figure uses the option given in AggrOptPerKeyFig, or nSum when the
            // dictionary has no entry.
            IfSuccess = false;
            MatrixTable OutTable = new MatrixTable();
            Warnings = "";

            if (this.metaData != HierarchyTable.metaData) { throw new DifferentMetaDataException(); }

            // IfSuccess and Warnings are overwritten by the insert call. On failure, the insert's
            // own message is replaced below and is not passed on.
            MatrixTable st1Table = InsertRelatedAttribute_defect(RefAttribute, HierarchyTable, out IfSuccess, out Warnings);

            if (!IfSuccess)
            {
                Warnings = "ERROR[KOHT]: MatrixTable型のオブジェクトのInsertRelatedAttribute_secメソッドを呼び出した結果がエラーになった．";
                return new MatrixTable(this);
            }

            FieldType reftype = HierarchyTable.GetFieldType(RefAttribute);

            if (reftype != FieldType.TextAttribute && reftype != FieldType.IntegerAttribute)
            {
                Warnings = "ERROR: 指定された列がヒエラルキーテーブルに無いか，ヒエラルキー構造と同型でない．";
                return new MatrixTable(this);
            }

            TextVector HrcTextFields, HrcNumFields, HrcKeyFields;
            HierarchyTable.GetFieldNames(out HrcTextFields, out HrcNumFields, out HrcKeyFields);

            TextVector HrcTargetFields;

            if (reftype == FieldType.TextAttribute)
            {
                HrcTargetFields = HrcTextFields;
            }
            else
            {
                HrcTargetFields = HrcNumFields;

            }

            bool IfFound;
            // The position is counted within the hierarchy fields of RefAttribute's own type, text
            // or numeric.
            int RelatedFieldPos = TextVector.FindElementInSet(RefAttribute, HrcTargetFields, out IfFound);

            //対象単位の単位列を探索F場合
            if (RelatedFieldPos == HrcTargetFields.nLength-1)
            {
                Warnings = "ERROR[KTRE]: 指定された参照属性列は右端に行くほど上位の基準列となる"
                         + "必然性がないことが指摘できる．例えば，「1丁目」という属性が存在した場合，「2区」.ならば右を参照しない．"
                         + "関連する属性が上に存在することをスキーマが保証していない．";
                return new MatrixTable(this);
            }

            // With four hierarchy fields and RefAttribute at position 1, the arguments are 2, 1
            // and 2. These cover the fields to the right of RefAttribute.
            NumVector PartialPos = new NumVector(RelatedFieldPos + 1, 1, HrcTargetFields.nLength - RelatedFieldPos - 1);

            TextVector UpdateAttributes = TextVector.SelectElements(HrcTargetFields,PartialPos);
            TextVector OutputTableTitles = st1Table.ColumnNames;
            System.Collections.Generic.List<string> OutTitlesCollection =  new List<string>();

            int i;
            // Columns named in UpdateAttributes are left out of the grouping columns, but only
            // after their type is checked against reftype. All other columns, key figures
            // included, are kept in order.
            for (i = 0; i < OutputTableTitles.nLength; i++)
            {
                if (TextVector.IfValueFoundInSet(OutputTableTitles[i], UpdateAttributes))
                {
                    if (st1Table.GetFieldType(OutputTableTitles[i]) != reftype)
                    {
                        Warnings = "ERROR[KOOOHT]: ソーステーブルの属性がヒエラルキーテーブルにある属性と同一名ではあるが，型が異なる．";
                        return new MatrixTable(this);
                    }
                    continue;
                }
                OutTitlesCollection.Add(OutputTableTitles[i]);
            }

            TextVector OutTitles = new TextVector(OutTitlesCollection.ToArray());

            // Because the higher hierarchy columns were removed, rows that differ only in those
            // fields fall into one group under the remaining attributes.
            OutTable = st1Table.SelectColumns(OutTitles).AggregateAllKeyFigures(AggrOptPerKeyFig, AggregateOption.nSum);

            Warnings = "SUCCEED: 参照属性列も含めて指定されたキー数値列は算術積分される．";
            IfSuccess = true;
            return OutTable;
        }

        //ソーステーブルに参照属性列に関するヒエラルキーを挿入し，指定したキー数値フィールドによる新たなキー数値のフィールドを出力する．
        [Obsolete()]
        internal MatrixTable Aggregate(string RefAttribute, string InputKeyFigName, string OutputKeyFigName, MatrixTable HierarchyTable,
                                       AggregateOption AggrOpt, out bool IfSuccess, out string Warnings)
        {
            // Works like AggregateSelectedKeyFigure_X, but first takes RefAttribute from
            // HierarchyTable through InsertRelatedAttribute_defect and groups on the enlarged
            // table st1Table. OutputKeyFigName only has to be undefined in this table; the
            // metadata is not consulted for it.
            IfSuccess = false;
            MatrixTable OutTable = new MatrixTable();
            Warnings = "";

            if (this.metaData != HierarchyTable.metaData) { throw new DifferentMetaDataException(); }

            FieldType keytype = GetFieldType(InputKeyFigName);
            if (keytype != FieldType.KeyFigure)
            {
                Warnings = "ERROR: 指定された列はキー数値フィールドに定義されていません．";
                return new MatrixTable(this);
            }

            // Any defined type, attribute or key figure, makes the output name unusable here.
            keytype = GetFieldType(OutputKeyFigName);
            if (keytype != FieldType.Undefined)
            {
                Warnings = "ERROR: OutputKeyFigNameが未定義フィールド名ではありません．";
                return new MatrixTable(this);
            }


            MatrixTable st1Table = InsertRelatedAttribute_defect(RefAttribute, HierarchyTable, out IfSuccess, out Warnings);

            if (!IfSuccess)
            {
                Warnings = "ERROR[KOOOHT]: MatrixTable型のオブジェクトのInsertRelatedAttributeメソッドを呼び出した結果がエラーになった．";
                return new MatrixTable(this);
            }

            // The type is read from st1Table because RefAttribute may exist only after the insert.
            // Any type other than text goes to the numeric branch.
            FieldType reftype = st1Table.GetFieldType(RefAttribute);

            KeyVector TargetKeyColumn = st1Table.GetColumnKeyFigure_sec(InputKeyFigName);

            NumVector aryIDs, UniqueKeyIdxs;
            bool IfMultipleValues;

            if (reftype == FieldType.TextAttribute)
            {
                TextVector refcolumn = st1Table.GetColumnTextAttribute_sec(RefAttribute);
                TextVector aryUniqueRefVectors = TextVector.Unique(refcolumn, out aryIDs);
                TextVector.FindIndices(refcolumn, aryUniqueRefVectors, out UniqueKeyIdxs, out IfMultipleValues);
            }
            else
            {
                NumVector refcolumn = st1Table.GetColumnNumericAttribute_sec(RefAttribute);
                NumVector aryUniqueRefVectors = NumVector.Unique(refcolumn, out aryIDs);
                NumVector.FindIndices(refcolumn, aryUniqueRefVectors, out UniqueKeyIdxs, out IfMultipleValues);
            }


            //Now UniqueKeyIdxs is containing ID for each records which were attached hierarchy fields on keys of refAttribute.

            //すべてのUniqueKeyIdxsは '-1' 以上の値であることが保証されている．
            KeyVector OutTableColumn = KeyVector.SelectElements(KeyVector.Aggregate(TargetKeyColumn, UniqueKeyIdxs, AggrOpt), UniqueKeyIdxs);
            // As in AggregateSelectedKeyFigure_X, each row's aggregated value is chosen by its
            // group index and put into a one-column key matrix. It is appended to st1Table, not to
            // this table.
            KeyMatrix OutKeyData = KeyVector.VectorToOneDimMatrix(OutTableColumn, RowColDirection.ColByCol);

            TableFields OutTableFields =
                new TableFields(new TextVector(), new TextVector(), new TextVector(OutputKeyFigName), this.metaData);

            OutTable = st1Table.AppendColumns(new MatrixTable(OutTableFields, new TextMatrix(), new NumMatrix(), OutKeyData));

            Warnings = "SUCCEED: 新たなキー数値列の集計結果が局所変数OutTableに保持されています．";
            IfSuccess = true;
            return OutTable;
        }
        
        //カレントテーブルテーブルに含まれるヒエラルキー属性列から，参照属性列が含まれるヒエラルキーテーブルを探し，集計する．
        //ヒエラルキーテーブルの単位は，ステージ間でユニークでないため（所，区），急速集約の際には（所_区というキー）を定義する．
        //急速集計（同じ水準にあるhieralchical KeyFigureを指定して，フィールドがダウンスケールしたように集計する．）
        [Obsolete()]
        public static MatrixTable AggregateKey_B(MatrixTable Tbl, string RefAttribute, string InputKeyFigName, string OutputKeyFigName,
                                                 AggregateOption AggrOpt, out bool IfSuccess, out string Warnings)
        {
            // Finds the single hierarchy in Tbl.metaData that holds RefAttribute, builds a
            // text-only hierarchy table from it, and hands off to the four-argument Aggregate.
            // Unlike the instance methods, it throws on lookup failures rather than returning a
            // warning.
            NumVector IdxOfTablesAttachedOnKeys, relatedStagesLevelIndices;
            string TableInputtedRefAttributeOccurred;
            TextVector[] Hierarchies = Tbl.metaData.HierarchyFields;
            bool Rsuccess = MetaData.FindFieldInHierarchies(RefAttribute, Hierarchies, out IdxOfTablesAttachedOnKeys, out relatedStagesLevelIndices, out TableInputtedRefAttributeOccurred);

            if (!Rsuccess)
            {
                throw new System.Exception("ERROR[AL5KLH]: From metadata,アルゴリズムで使用しているMetaData." +
                                           "FindFieldInHierarchiesが参照属性列" + RefAttribute + "について取りうる最大のグループも特定できなかったか，対象属性列を特定できなかった．" + TableInputtedRefAttributeOccurred);
            }

            // More than one matching hierarchy would give more than one possible join, so the
            // method stops instead of choosing one.
            if (IdxOfTablesAttachedOnKeys.nLength > 1)
            {
                //ここではヒエラルキー数値型属性列を返していることが保証されている．
                throw new System.Exception("ERROR[DJ3KRGG]: From metadata,参照属性列" + RefAttribute + "のテーブルへ結合に多義性が派生する可能性がある．");
            }


            // The last field of its hierarchy has no field after it to be looked up from, so
            // unless Tbl already has it, it throws here instead of returning a warning.
            if (relatedStagesLevelIndices[0] >= Hierarchies[IdxOfTablesAttachedOnKeys[0]].nLength - 1 && !Tbl.IfFieldExists(RefAttribute))
            {
                throw new System.Exception(RefAttribute + "以下の属性列から参照されている．");
            }


            // The hierarchy's field names and matrix are used as text attributes only, with empty
            // numeric and key matrices. An integer RefAttribute therefore fails the type checks in
            // Aggregate.
            MatrixTable HierarchyTable = new MatrixTable(Tbl.metaData, Hierarchies[IdxOfTablesAttachedOnKeys[0]], Tbl.metaData.HierarchyMatrices[IdxOfTablesAttachedOnKeys[0]],
                                                         new NumMatrix(), new KeyMatrix());

            return Tbl.Aggregate(RefAttribute, InputKeyFigName, OutputKeyFigName, HierarchyTable, AggrOpt, out IfSuccess, out Warnings);
        }

        //指定した行を切り出して，新しいMatrixTableを返します．
        [Obsolete()]
        public MatrixTable PartitionRow(NumVector RowIndices)
        {
            // Returns a table with the same fields that holds only the rows in RowIndices. Any
            // exception inside is rethrown as a plain Exception, and only its Message is kept.
            try
            {
                if (RowIndices == null) { throw new Exception("ERROR[HRGUIKU]: 不正な値が入力された．"); }
                // An empty selection returns an empty table that keeps this table's fields, not an
                // error.
                if (RowIndices.IsEmpty) { return CreateEmptyTable(tableFields); }
                // The bounds passed are RowCount - 1 and 0; for a table of five rows, that is 4
                // and 0.
                if (!NumVector.CheckAllIndices(RowIndices, this.RowCount-1, 0)) { throw new Exception("ヌル行を選択できません．"); }

                TextMatrix PartialTextMatrix = new TextMatrix();
                NumMatrix PartialNumMatrix = new NumMatrix();
                KeyMatrix PartialKeyMatrix = new KeyMatrix();

                // Empty matrices are skipped and stay as new empty matrices, so a table with no
                // numeric columns keeps an empty numeric part.
                if (!this.textAttribMatrix.IsEmpty) { PartialTextMatrix = TextMatrix.SelectRows(this.textAttribMatrix, RowIndices); }
                if (!this.numAttribMatrix.IsEmpty) { PartialNumMatrix = NumMatrix.SelectRows(this.numAttribMatrix, RowIndices); }
                if (!this.keyFigMatrix.IsEmpty) { PartialKeyMatrix = KeyMatrix.SelectRows(this.keyFigMatrix, RowIndices); }
            
                return new MatrixTable(this.tableFields, PartialTextMatrix, PartialNumMatrix, PartialKeyMatrix);
            }
            catch (Exception ex)
            {
                throw new Exception("ERROR[K5AYJ]: " + ex.Message + "MatrixTable型のメソッドPartitionRow()を呼び出した箇所で誤りです．");
            }
        }
        /// <summary>
        /// Rejects a null or empty tbl with an exception before delegating to the instance method.
        /// </summary>
        [Obsolete()]
        public static MatrixTable PartitionRow(MatrixTable tbl, NumVector RowIndices)
        {
            if (tbl == null || tbl.IsEmpty) { throw new Exception("MatrixTable型のインスタンスに空の値が指定された．"); }
            return tbl.PartitionRow(RowIndices);
        }

        //指定した列を切り出して，新しいMatrixTableを返します．
        [Obsolete()]
        public MatrixTable PartitionColumn(TextVector ColumnNames)
        {
            // Returns a table with only the named columns, keeping each column in its type group.
            // All names must exist in this table and be distinct. Unlike PartitionRow, an empty
            // name list returns a MatrixTable with no fields at all.
            try
            {
                if (ColumnNames == null) { throw new Exception("ERROR[HRGUIKU]: 不正な値が入力された．"); }

                if (ColumnNames.IsEmpty) { return new MatrixTable(); }

                if (!Vector<string>.IfV2containsV1(ColumnNames, this.ColumnNames)) { throw new Exception("ERROR[TRYAK]: MatrixTableで指定されなかった列名が入力された．"); }

                if (!TextVector.IsUnique(ColumnNames)) { throw new Exception("引数に指定されたフィールドに重複した属性名が含まれていました．"); }

                TextVector SourceTextFieldNames, SourceNumFieldnames, SourceKeyFieldnames;
                GetFieldNames(out SourceTextFieldNames, out SourceNumFieldnames, out SourceKeyFieldnames);

                NumVector PartialIndices;
                bool IfSuccess;

                TextVector OutTextFieldNames = new TextVector();
                TextVector OutNumFieldnames = new TextVector();
                TextVector OutKeyFieldnames = new TextVector();

                TextMatrix PartialTextMatrix = new TextMatrix();
                NumMatrix PartialNumMatrix = new NumMatrix();
                KeyMatrix PartialKeyMatrix = new KeyMatrix();

                if (!SourceTextFieldNames.IsEmpty)
                {
                    // Each type group is searched separately; a group with no requested names
                    // keeps empty field names and an empty matrix.
                    PartialIndices = TextVector.FindElementsInSet(ColumnNames, SourceTextFieldNames, out IfSuccess);
                    if (!PartialIndices.IsEmpty)
                    {
                        OutTextFieldNames = TextVector.SelectElements(SourceTextFieldNames, PartialIndices);
                        PartialTextMatrix = TextMatrix.SelectColumns(this.textAttribMatrix, PartialIndices);
                    }
                }

                if (!SourceNumFieldnames.IsEmpty)
                {
                    PartialIndices = TextVector.FindElementsInSet(ColumnNames, SourceNumFieldnames, out IfSuccess);
                    if (!PartialIndices.IsEmpty)
                    {
                        OutNumFieldnames = TextVector.SelectElements(SourceNumFieldnames, PartialIndices);
                        PartialNumMatrix = NumMatrix.SelectColumns(this.numAttribMatrix, PartialIndices);
                    }
                }

                if (!SourceKeyFieldnames.IsEmpty)
                {
                    PartialIndices = TextVector.FindElementsInSet(ColumnNames, SourceKeyFieldnames, out IfSuccess);
                    if (!PartialIndices.IsEmpty)
                    {
                        OutKeyFieldnames = TextVector.SelectElements(SourceKeyFieldnames, PartialIndices);
                        PartialKeyMatrix = KeyMatrix.SelectColumns(this.keyFigMatrix, PartialIndices);
                    }

                }

                // The output fields are rebuilt from the three selected name lists, so names and
                // matrix columns come from the same PartialIndices.
                TableFields OutTableFields = new TableFields(OutTextFieldNames, OutNumFieldnames, OutKeyFieldnames, this.metaData);

                return new MatrixTable(OutTableFields, PartialTextMatrix, PartialNumMatrix, PartialKeyMatrix);
            }
            catch (Exception ex)
            {
                throw new Exception("ERROR[KYN0KLRT]: " + ex.Message + "MatrixTable型のメソッドPartitionColumn()を呼び出した箇所で誤りです．");
            }
        }
        /// <summary>
        /// Delegates directly to the instance method without checking tbl itself.
        /// </summary>
        [Obsolete()]
        public static MatrixTable PartitionColumn(MatrixTable tbl, TextVector ColumnNames)
        {
            return tbl.PartitionColumn(ColumnNames);
        }
    }
}

/*
 * Builds a typed DataSet of six invoice tables: name and logo, its phone details, printable
 * comments, sale invoice headers, their lines, and purchase invoice headers. Each table's
 * constructor calls AddColumns, which adds an auto-increment primary key counting down from -1 and
 * then the named columns in order. The table classes override GetRowType and NewRowFromBuilder, so
 * their rows are created as typed row classes whose properties read through TypedRow.Get. The
 * purchase table inherits the sale table's columns and row type, and one relation ties phone
 * details to their name-logo row.
 */
using System;
using System.Data;

namespace SynoTia
{
    //=========================================
    //  NorvivexCoDataSet: the typed DataSet of the invoice tables
    //=========================================
    public partial class NorvivexCoDataSet : DataSet
    {
        /// <summary>
        /// Each field holds one table instance, created once in the constructor and returned by the
        /// matching read-only property.
        /// </summary>
        private tblSTORE_DynamicNameLogoDataTable tabletblSTORE_DynamicNameLogo;
        private tblSTORE_DynamicNameLogoDetailsDataTable tabletblSTORE_DynamicNameLogoDetails;
        private tblSTORE_DynamicCommentsDataTable tabletblSTORE_DynamicComments;
        private tblSTORE_SellFactureDataTable tabletblSTORE_SellFacture;
        private tblSTORE_SellFacturesDetailsDataTable tabletblSTORE_SellFacturesDetails;
        private tblSTORE_BuyFactureDataTable tabletblSTORE_BuyFacture;

        public NorvivexCoDataSet()
        {
            // The DataSet name is set before the tables are added; the tables keep their own names
            // from their constructors.
            DataSetName = "NorvivexCoDataSet";
            tabletblSTORE_DynamicNameLogo = new tblSTORE_DynamicNameLogoDataTable();
            tabletblSTORE_DynamicNameLogoDetails = new tblSTORE_DynamicNameLogoDetailsDataTable();
            tabletblSTORE_DynamicComments = new tblSTORE_DynamicCommentsDataTable();
            tabletblSTORE_SellFacture = new tblSTORE_SellFactureDataTable();
            tabletblSTORE_SellFacturesDetails = new tblSTORE_SellFacturesDetailsDataTable();
            tabletblSTORE_BuyFacture = new tblSTORE_BuyFactureDataTable();
            // The order of these adds fixes the tables' order in the Tables collection.
            Tables.Add(tabletblSTORE_DynamicNameLogo);
            Tables.Add(tabletblSTORE_DynamicNameLogoDetails);
            Tables.Add(tabletblSTORE_DynamicComments);
            Tables.Add(tabletblSTORE_SellFacture);
            Tables.Add(tabletblSTORE_SellFacturesDetails);
            // The relation is added only once both tables are in Tables. Its last argument, false,
            // adds no unique or foreign-key constraint, so a detail row whose ParentID has no
            // parent is still accepted.
            Tables.Add(tabletblSTORE_BuyFacture);
            // The seller's phone list follows the chosen seller through this relation.
            Relations.Add(new DataRelation("FK_tblSTORE_DynamicNameLogoDetails_tblSTORE_DynamicNameLogo",
                tabletblSTORE_DynamicNameLogo.Columns["ID"], tabletblSTORE_DynamicNameLogoDetails.Columns["ParentID"], false));
        }

        /// <summary>
        /// The properties return the same instances on every call, so rows filled through one are
        /// seen through all.
        /// </summary>
        public tblSTORE_DynamicNameLogoDataTable tblSTORE_DynamicNameLogo { get { return tabletblSTORE_DynamicNameLogo; } }
        public tblSTORE_DynamicNameLogoDetailsDataTable tblSTORE_DynamicNameLogoDetails { get { return tabletblSTORE_DynamicNameLogoDetails; } }
        public tblSTORE_DynamicCommentsDataTable tblSTORE_DynamicComments { get { return tabletblSTORE_DynamicComments; } }
        public tblSTORE_SellFactureDataTable tblSTORE_SellFacture { get { return tabletblSTORE_SellFacture; } }
        public tblSTORE_SellFacturesDetailsDataTable tblSTORE_SellFacturesDetails { get { return tabletblSTORE_SellFacturesDetails; } }
        public tblSTORE_BuyFactureDataTable tblSTORE_BuyFacture { get { return tabletblSTORE_BuyFacture; } }

        // Adds the identity column (auto-increment primary key) and then the other columns in order.
        private static void AddColumns(DataTable table, string identity, Type identityType, params object[] nameTypePairs)
        {
            // The identity column is added first, so it is always column 0 of every table.
            DataColumn id = table.Columns.Add(identity, identityType);
            id.AutoIncrement = true;
            // With seed -1 and step -1, new rows get -1, -2, -3 and so on, which cannot collide
            // with positive keys loaded from the database.
            id.AutoIncrementSeed = -1;
            id.AutoIncrementStep = -1;
            // A row without an identity value is refused.
            id.AllowDBNull = false;
            // As primary key, the identity must be unique within the table: adding a duplicate
            // throws ConstraintException, and Rows.Find looks rows up by it.
            table.PrimaryKey = new DataColumn[] { id };
            // The pairs are read as a name followed by its type. An odd count runs past the
            // array's end, and a pair in the wrong order fails its cast.
            for (int i = 0; i < nameTypePairs.Length; i += 2)
                table.Columns.Add((string)nameTypePairs[i], (Type)nameTypePairs[i + 1]);
        }

        //=========================================
        //  Typed rows: a column holding DBNull throws StrongTypingException, as generated code does
        //=========================================
        public abstract class TypedRow : DataRow
        {
            /// <summary>
            /// Rows are built only by the table through the DataRowBuilder it passes in.
            /// </summary>
            protected TypedRow(DataRowBuilder rb) : base(rb) { }

            /// <summary>
            /// Get is the single read path for every typed property below, so each of them throws
            /// on DBNull instead of failing its cast.
            /// </summary>
            protected object Get(string column)
            {
                // The message names both the column and the table, and the inner exception is
                // null.
                if (IsNull(column))
                    throw new StrongTypingException("The value for column '" + column + "' in table '" + Table.TableName + "' is DBNull.", null);
                // The boxed value is returned, and each property casts it to its column's type.
                return this[column];
            }
        }

        public partial class tblSTORE_DynamicNameLogoDataTable : DataTable
        {
            /// <summary>
            /// The table name passed to the base is the name the DataSet and queries see.
            /// </summary>
            public tblSTORE_DynamicNameLogoDataTable() : base("tblSTORE_DynamicNameLogo")
            {
                // The logo is kept as a byte array.
                AddColumns(this, "ID", typeof(int), "CompanyName", typeof(string), "Address", typeof(string), "Logo", typeof(byte[]));
            }
            /// <summary>
            /// GetRowType together with NewRowFromBuilder makes every new or loaded row an instance
            /// of the typed row class, which the typed properties and casts rely on.
            /// </summary>
            protected override Type GetRowType() { return typeof(tblSTORE_DynamicNameLogoRow); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new tblSTORE_DynamicNameLogoRow(builder); }
        }

        public partial class tblSTORE_DynamicNameLogoRow : TypedRow
        {
            internal tblSTORE_DynamicNameLogoRow(DataRowBuilder rb) : base(rb) { }
            public int ID { get { return (int)Get("ID"); } set { this["ID"] = value; } }
            public string CompanyName { get { return (string)Get("CompanyName"); } set { this["CompanyName"] = value; } }
            public string Address { get { return (string)Get("Address"); } set { this["Address"] = value; } }
            public byte[] Logo { get { return (byte[])Get("Logo"); } set { this["Logo"] = value; } }
        }

        public partial class tblSTORE_DynamicNameLogoDetailsDataTable : DataTable
        {
            public tblSTORE_DynamicNameLogoDetailsDataTable() : base("tblSTORE_DynamicNameLogoDetails")
            {
                // ParentID holds the ID of the name-logo row a phone belongs to, which is what the
                // relation joins on.
                AddColumns(this, "ID", typeof(int), "ParentID", typeof(int), "Tel", typeof(string));
            }
            protected override Type GetRowType() { return typeof(tblSTORE_DynamicNameLogoDetailsRow); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new tblSTORE_DynamicNameLogoDetailsRow(builder); }
        }

        public partial class tblSTORE_DynamicNameLogoDetailsRow : TypedRow
        {
            internal tblSTORE_DynamicNameLogoDetailsRow(DataRowBuilder rb) : base(rb) { }
            /// <summary>
            /// Only the phone is exposed as a typed property; ID and ParentID are read through the
            /// indexer or the relation.
            /// </summary>
            public string Tel { get { return (string)Get("Tel"); } set { this["Tel"] = value; } }
        }

        public partial class tblSTORE_DynamicCommentsDataTable : DataTable
        {
            public tblSTORE_DynamicCommentsDataTable() : base("tblSTORE_DynamicComments")
            {
                // Column 0 is the ID and column 2 the comment text: the form reads both by position.
                AddColumns(this, "ID", typeof(int), "Title", typeof(string), "Comment", typeof(string));
            }
            protected override Type GetRowType() { return typeof(tblSTORE_DynamicCommentsRow); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new tblSTORE_DynamicCommentsRow(builder); }
        }

        public partial class tblSTORE_DynamicCommentsRow : TypedRow
        {
            internal tblSTORE_DynamicCommentsRow(DataRowBuilder rb) : base(rb) { }
            /// <summary>
            /// The ID is column 0, as AddColumns puts it first.
            /// </summary>
            public int ID { get { return (int)Get("ID"); } set { this["ID"] = value; } }
            public string Comment { get { return (string)Get("Comment"); } set { this["Comment"] = value; } }
        }

        public partial class tblSTORE_SellFactureDataTable : DataTable
        {
            /// <summary>
            /// The public constructor names the table; the protected one lets the purchase table
            /// take the same columns under its own name.
            /// </summary>
            public tblSTORE_SellFactureDataTable() : this("tblSTORE_SellFacture") { }

            protected tblSTORE_SellFactureDataTable(string tableName) : base(tableName)
            {
                // FormID is the identity and primary key, and a detail row's ParentFactureID holds
                // a value of the same decimal type.
                AddColumns(this, "FormID", typeof(decimal),
                    "FactureNO", typeof(decimal), "IsPre", typeof(bool), "IsDone", typeof(bool), "IsDeleted", typeof(bool),
                    "Title", typeof(string), "FormDate", typeof(DateTime), "CreatorName", typeof(string),
                    "CreationDate", typeof(DateTime), "LastEditorName", typeof(string), "LastEditDate", typeof(DateTime),
                    "SellerName", typeof(string), "SellerTel", typeof(string), "RequesterID", typeof(int),
                    "RequesterName", typeof(string), "PurchaserCPID", typeof(int),
                    "Discount", typeof(string), "DiscountComment", typeof(string), "Discount2", typeof(string),
                    "DiscountComment2", typeof(string), "Discount3", typeof(string), "DiscountComment3", typeof(string),
                    "TotalPrice", typeof(decimal), "Comments", typeof(string), "DynamicCommentIDs", typeof(string));
            }
            protected override Type GetRowType() { return typeof(tblSTORE_SellFactureRow); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new tblSTORE_SellFactureRow(builder); }
        }

        public partial class tblSTORE_SellFactureRow : TypedRow
        {
            internal tblSTORE_SellFactureRow(DataRowBuilder rb) : base(rb) { }
            /// <summary>
            /// The getter throws StrongTypingException on DBNull; the setter writes through the
            /// indexer without a check.
            /// </summary>
            public decimal FormID { get { return (decimal)Get("FormID"); } set { this["FormID"] = value; } }
            public decimal FactureNO { get { return (decimal)Get("FactureNO"); } set { this["FactureNO"] = value; } }
            public bool IsPre { get { return (bool)Get("IsPre"); } set { this["IsPre"] = value; } }
            public bool IsDone { get { return (bool)Get("IsDone"); } set { this["IsDone"] = value; } }
            public bool IsDeleted { get { return (bool)Get("IsDeleted"); } set { this["IsDeleted"] = value; } }
            public string Title { get { return (string)Get("Title"); } set { this["Title"] = value; } }
            public DateTime FormDate { get { return (DateTime)Get("FormDate"); } set { this["FormDate"] = value; } }
            public string CreatorName { get { return (string)Get("CreatorName"); } set { this["CreatorName"] = value; } }
            public DateTime CreationDate { get { return (DateTime)Get("CreationDate"); } set { this["CreationDate"] = value; } }
            public string LastEditorName { get { return (string)Get("LastEditorName"); } set { this["LastEditorName"] = value; } }
            public DateTime LastEditDate { get { return (DateTime)Get("LastEditDate"); } set { this["LastEditDate"] = value; } }
            public string SellerName { get { return (string)Get("SellerName"); } set { this["SellerName"] = value; } }
            public string SellerTel { get { return (string)Get("SellerTel"); } set { this["SellerTel"] = value; } }
            public int RequesterID { get { return (int)Get("RequesterID"); } set { this["RequesterID"] = value; } }
            public string RequesterName { get { return (string)Get("RequesterName"); } set { this["RequesterName"] = value; } }
            public int PurchaserCPID { get { return (int)Get("PurchaserCPID"); } set { this["PurchaserCPID"] = value; } }
            /// <summary>
            /// The three discounts and their comments are stored as text.
            /// </summary>
            public string Discount { get { return (string)Get("Discount"); } set { this["Discount"] = value; } }
            public string DiscountComment { get { return (string)Get("DiscountComment"); } set { this["DiscountComment"] = value; } }
            public string Discount2 { get { return (string)Get("Discount2"); } set { this["Discount2"] = value; } }
            public string DiscountComment2 { get { return (string)Get("DiscountComment2"); } set { this["DiscountComment2"] = value; } }
            public string Discount3 { get { return (string)Get("Discount3"); } set { this["Discount3"] = value; } }
            public string DiscountComment3 { get { return (string)Get("DiscountComment3"); } set { this["DiscountComment3"] = value; } }
            /// <summary>
            /// TotalPrice is a decimal, while the form's totals are computed as long and shown as
            /// text.
            /// </summary>
            public decimal TotalPrice { get { return (decimal)Get("TotalPrice"); } set { this["TotalPrice"] = value; } }
            public string Comments { get { return (string)Get("Comments"); } set { this["Comments"] = value; } }
            /// <summary>
            /// DynamicCommentIDs is a single text column.
            /// </summary>
            public string DynamicCommentIDs { get { return (string)Get("DynamicCommentIDs"); } set { this["DynamicCommentIDs"] = value; } }
        }

        // The purchase table has the columns of the sale table.
        public partial class tblSTORE_BuyFactureDataTable : tblSTORE_SellFactureDataTable
        {
            /// <summary>
            /// The protected base constructor adds the sale columns. GetRowType is inherited too,
            /// so purchase rows are tblSTORE_SellFactureRow instances.
            /// </summary>
            public tblSTORE_BuyFactureDataTable() : base("tblSTORE_BuyFacture") { }
        }

        public partial class tblSTORE_SellFacturesDetailsDataTable : DataTable
        {
            public tblSTORE_SellFacturesDetailsDataTable() : base("tblSTORE_SellFacturesDetails")
            {
                // Loading an invoice reads these columns by position: keep the order.
                AddColumns(this, "ID", typeof(int),
                    "ParentFactureID", typeof(decimal), "HasSerial", typeof(bool), "StuffID", typeof(int),
                    "StuffSerialNO", typeof(string), "StuffName", typeof(string), "StuffCount", typeof(int),
                    "StuffComments", typeof(string), "StuffDamaged", typeof(bool), "StuffPrice", typeof(decimal),
                    "StuffRetCount", typeof(int), "StuffDiscount", typeof(string), "StuffWarranty", typeof(int),
                    "StoreID", typeof(int), "StoreName", typeof(string), "ShelfID", typeof(int), "ShelfName", typeof(string));
            }
            /// <summary>
            /// As in the other tables, rows are created as the typed row class.
            /// </summary>
            protected override Type GetRowType() { return typeof(tblSTORE_SellFacturesDetailsRow); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new tblSTORE_SellFacturesDetailsRow(builder); }
        }

        public partial class tblSTORE_SellFacturesDetailsRow : TypedRow
        {
            internal tblSTORE_SellFacturesDetailsRow(DataRowBuilder rb) : base(rb) { }
            /// <summary>
            /// ParentFactureID ties a line to its invoice's FormID.
            /// </summary>
            public decimal ParentFactureID { get { return (decimal)Get("ParentFactureID"); } set { this["ParentFactureID"] = value; } }
            public bool HasSerial { get { return (bool)Get("HasSerial"); } set { this["HasSerial"] = value; } }
            public int StuffID { get { return (int)Get("StuffID"); } set { this["StuffID"] = value; } }
            public string StuffSerialNO { get { return (string)Get("StuffSerialNO"); } set { this["StuffSerialNO"] = value; } }
            public string StuffName { get { return (string)Get("StuffName"); } set { this["StuffName"] = value; } }
            /// <summary>
            /// The counts and the returned count are whole numbers, while the price is a decimal.
            /// </summary>
            public int StuffCount { get { return (int)Get("StuffCount"); } set { this["StuffCount"] = value; } }
            public string StuffComments { get { return (string)Get("StuffComments"); } set { this["StuffComments"] = value; } }
            public bool StuffDamaged { get { return (bool)Get("StuffDamaged"); } set { this["StuffDamaged"] = value; } }
            public decimal StuffPrice { get { return (decimal)Get("StuffPrice"); } set { this["StuffPrice"] = value; } }
            public int StuffRetCount { get { return (int)Get("StuffRetCount"); } set { this["StuffRetCount"] = value; } }
            /// <summary>
            /// The line discount is text, like the invoice discounts.
            /// </summary>
            public string StuffDiscount { get { return (string)Get("StuffDiscount"); } set { this["StuffDiscount"] = value; } }
            public int StuffWarranty { get { return (int)Get("StuffWarranty"); } set { this["StuffWarranty"] = value; } }
            /// <summary>
            /// Store and shelf are each kept both as an ID and as a name.
            /// </summary>
            public int StoreID { get { return (int)Get("StoreID"); } set { this["StoreID"] = value; } }
            public string StoreName { get { return (string)Get("StoreName"); } set { this["StoreName"] = value; } }
            public int ShelfID { get { return (int)Get("ShelfID"); } set { this["ShelfID"] = value; } }
            public string ShelfName { get { return (string)Get("ShelfName"); } set { this["ShelfName"] = value; } }
        }
    }
}

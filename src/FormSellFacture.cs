/*
 * Declares the state and controls of a Windows Forms window derived from the DotNetBar
 * Office2007Form, and overrides its disposal. The window has a header with an invoice number and a
 * Farsi date picker, and seller and purchaser panels built from combo boxes and labels. Below
 * these sit two DataGridViewX grids, one for sold items and one for returned items, with matching
 * column sets, then discount, total and comment fields. Data comes through a typed
 * NorvivexCoDataSet with table adapters and binding sources. The only logic here is the Dispose
 * override, which releases the component container before handing off to the base form.
 */
using System.ComponentModel;
using System.Data;
using DevComponents.DotNetBar;
using System.Windows.Forms;
using NorvivexProductSelect.frm;
using FormInput = NorvivexProductSelect.frm.FormInput;
using System.Drawing.Printing;

namespace SynoTia 
{
    public partial class FormSellFacture : Office2007Form
    {
        /// <summary>
        /// Container for non-control components; Dispose releases it only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Public fields with no validation: any code holding the form can read or overwrite them,
        /// and the two strings start as null.
        /// </summary>
        public int User;
        public string Pass, con;
        /// <summary>
        /// Public flag that starts false until some caller sets it.
        /// </summary>
        public bool CheckPre = false;
        /// <summary>
        /// Two row-collection references declared side by side; both stay null until assigned.
        /// </summary>
        DataGridViewRowCollection SellRows, RetRows;
        /// <summary>
        /// Explicitly null, so indexing or enumerating it before assignment throws a
        /// NullReferenceException.
        /// </summary>
        DataRow[] ComboBoxSelRows = null;
        /// <summary>
        /// Both flags start false; nothing in this declaration sets them.
        /// </summary>
        bool FillingForm = false;
        bool IsFactureLoaded = false;
        public bool flagIsDoneBuy = false;
        public string strVersion;
        /// <summary>
        /// Holds one typed row of the tblSTORE_SellFacture table, or null when no row is held.
        /// </summary>
        NorvivexCoDataSet.tblSTORE_SellFactureRow loadedSellFactureRow = null;
        /// <summary>
        /// Decimal defaults to 0 until assigned.
        /// </summary>
        decimal thisFormID;
        FormInput myFormInput;
        bool NumericEntered = false;
        public DataSet myForeignDataset;
        public bool CheckBuyFacture = false;
        /// <summary>
        /// The four running sums are 64-bit integers starting at 0, so they hold whole values only,
        /// up to about 9.2 quintillion, and any integer division on them truncates.
        /// </summary>
        long sellSum;
        long retSum;
        long sellDisSum;
        long retDisSum;
        private SynoTia.NorvivexCoDataSetTableAdapters.tblSTORE_DynamicNameLogoDetailsTableAdapter tblSTORE_DynamicNameLogoDetailsTableAdapter;
        private SynoTia.NorvivexCoDataSetTableAdapters.tblSTORE_DynamicCommentsTableAdapter tblSTORE_DynamicCommentsTableAdapter;
        private System.Windows.Forms.BindingSource tblSTOREDynamicNameLogoBindingSource;
        /// <summary>
        /// The field shares its name with its type; C# member lookup still resolves static access
        /// through the type and instance access through the field.
        /// </summary>
        private NorvivexCoDataSet NorvivexCoDataSet;
        /// <summary>
        /// Second binding source over the dataset, kept separate from the one declared two lines
        /// above.
        /// </summary>
        private System.Windows.Forms.BindingSource fKtblSTOREDynamicNameLogoDetailstblSTOREDynamicNameLogoBindingSource;
        private System.Windows.Forms.BindingSource tblSTOREDynamicCommentsBindingSource;
        private SynoTia.NorvivexCoDataSetTableAdapters.tblSTORE_DynamicNameLogoTableAdapter tblSTORE_DynamicNameLogoTableAdapter;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel1;
        private DevComponents.DotNetBar.PanelEx panelExHeader;
        private DevComponents.DotNetBar.ButtonX buttonXFactureNOSearch;
        private DevComponents.DotNetBar.LabelX labelXFactureNO;
        /// <summary>
        /// Public, so code outside the form can read or set the invoice number directly.
        /// </summary>
        public DevComponents.DotNetBar.Controls.TextBoxX textBoxXFactureNO;
        /// <summary>
        /// Date picker from FarsiLibrary, separate from the DotNetBar controls used elsewhere.
        /// </summary>
        private FarsiLibrary.Win.Controls.FADatePicker faDatePickerDate;
        private DevComponents.DotNetBar.LabelX labelXDate;
        private DevComponents.DotNetBar.Controls.GroupPanel groupPanelPreOrVirtual;
        private DevComponents.DotNetBar.PanelEx panelEx1;
        private DevComponents.DotNetBar.PanelEx panelExSeller;
        private DevComponents.DotNetBar.ButtonX buttonXFindCP;
        private DevComponents.DotNetBar.ButtonX buttonXRefreshCP;
        private DevComponents.DotNetBar.Controls.ComboBoxEx comboBoxExSellerTel;
        private DevComponents.DotNetBar.LabelX labelXRequester;
        private DevComponents.DotNetBar.Controls.ProgressBarX progressBarXCompanyPerson;
        private System.Windows.Forms.PictureBox pictureBoxSellerLogo;
        private DevComponents.DotNetBar.Controls.ComboBoxEx comboBoxExRequester;
        private DevComponents.DotNetBar.LabelX labelXPurchaserAddressLabel;
        private DevComponents.DotNetBar.LabelX labelXSellerAddressLabel;
        private DevComponents.DotNetBar.LabelX labelXPurchaserName;
        private DevComponents.DotNetBar.LabelX labelXPurchaserTelLabel;
        private DevComponents.DotNetBar.LabelX labelXSellerName;
        private DevComponents.DotNetBar.LabelX labelXPurchaserAddress;
        private DevComponents.DotNetBar.LabelX labelXSellerTelLabel;
        private DevComponents.DotNetBar.LabelX labelXPurchaserMobile;
        private DevComponents.DotNetBar.LabelX labelXSellerAddress;
        private DevComponents.DotNetBar.LabelX labelXPurchaserTel;
        private DevComponents.DotNetBar.LabelX labelXPurchaserMobileLabel;
        public DevComponents.DotNetBar.Controls.ComboBoxEx comboBoxExSellerName;
        private DevComponents.DotNetBar.Controls.ComboBoxEx comboBoxExPurchaserName;
        private DevComponents.DotNetBar.ButtonX buttonXRetGridEdit;
        /// <summary>
        /// Return grid; its 14 columns below follow the same order as the sell grid's 14.
        /// </summary>
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewXReturn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXRStuffName;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXRSerialNO;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXRCount;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXRPrice;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXRDiscount;
        /// <summary>
        /// A combo box column for the store name is paired with hidden-style ID text columns
        /// further down (StoreID, ShelfID, StuffID), so each display name has a matching ID column
        /// in the same row.
        /// </summary>
        private System.Windows.Forms.DataGridViewComboBoxColumn ColumnXRStoreName;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXRShelf;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnXRStuffDamaged;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXRWarranty;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXRComment;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXRStuffID;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnXRHasSerial;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXRStoreID;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXRShelfID;
        private DevComponents.DotNetBar.ButtonX buttonXSellGridEdit;
        /// <summary>
        /// Sell grid, column-for-column parallel to the return grid, so a change to one set of
        /// columns usually needs the same change in the other.
        /// </summary>
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewXSell;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXStuffName;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXSerialNO;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXCount;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXPrice;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXDiscount;
        private System.Windows.Forms.DataGridViewComboBoxColumn ColumnXStoreName;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXShelf;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnXStuffDamaged;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXWarranty;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXComment;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXStuffID;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnXHasSerial;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXStoreID;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnXShelfID;
        private DevComponents.DotNetBar.LabelX labelXAmount;
        private DevComponents.DotNetBar.LabelX labelXDiscountComment;
        private DevComponents.DotNetBar.Controls.TextBoxX textBoxXDiscountComment;
        private DevComponents.DotNetBar.LabelX labelXDiscount;
        /// <summary>
        /// Discount fields come in three numbered pairs of amount box and comment box, with the
        /// first pair unnumbered and the others numbered 2 and 3.
        /// </summary>
        private DevComponents.DotNetBar.Controls.TextBoxX textBoxXDiscount;
        private DevComponents.DotNetBar.Controls.TextBoxX textBoxXAmount;
        private DevComponents.DotNetBar.PanelEx panelEx3;
        private DevComponents.DotNetBar.PanelEx panelExComments;
        private DevComponents.DotNetBar.Controls.TextBoxX textBoxXComments;
        private DevComponents.DotNetBar.LabelX labelXComments;
        private DevComponents.DotNetBar.ButtonX buttonXDelete;
        private DevComponents.DotNetBar.ButtonX buttonXPrint;
        private DevComponents.DotNetBar.ButtonX buttonXSave;
        private DevComponents.DotNetBar.LabelX labelXCompanyPersonComments;
        private System.Windows.Forms.CheckedListBox checkedListBoxDynamicComments;
        /// <summary>
        /// A total discount box and a grand total box sit apart from the three per-line discount
        /// pairs.
        /// </summary>
        private DevComponents.DotNetBar.LabelX labelXTotalDiscount;
        private DevComponents.DotNetBar.Controls.TextBoxX textBoxXTotalDiscount;
        private DevComponents.DotNetBar.LabelX labelXDiscountComment3;
        private DevComponents.DotNetBar.Controls.TextBoxX textBoxXDiscountComment3;
        private DevComponents.DotNetBar.LabelX labelXDiscount3;
        private DevComponents.DotNetBar.Controls.TextBoxX textBoxXDiscount3;
        private DevComponents.DotNetBar.LabelX labelXDiscountComment2;
        private DevComponents.DotNetBar.Controls.TextBoxX textBoxXDiscountComment2;
        private DevComponents.DotNetBar.LabelX labelXDiscount2;
        private DevComponents.DotNetBar.Controls.TextBoxX textBoxXDiscount2;
        private DevComponents.DotNetBar.LabelX labelXTotal;
        private DevComponents.DotNetBar.Controls.TextBoxX textBoxXTotal;
        private DevComponents.DotNetBar.PanelEx panelEx4;
        private DevComponents.DotNetBar.LabelX labelX1;
        /// <summary>
        /// The second seller/requester control set mirrors the first panel's find, refresh,
        /// progress and combo controls.
        /// </summary>
        private DevComponents.DotNetBar.ButtonX buttonXFindCPBuy;
        private DevComponents.DotNetBar.ButtonX buttonXRefreshCPBuy;
        private DevComponents.DotNetBar.LabelX labelX2;
        private DevComponents.DotNetBar.Controls.ProgressBarX progressBarXCompanyPersonBuy;
        private DevComponents.DotNetBar.Controls.ComboBoxEx comboBoxExRequesterBuy;
        private DevComponents.DotNetBar.LabelX labelX3;
        private DevComponents.DotNetBar.LabelX labelX4;
        private DevComponents.DotNetBar.LabelX labelX5;
        private DevComponents.DotNetBar.LabelX labelXAddressSell;
        private DevComponents.DotNetBar.LabelX labelXSellerMobile;
        private DevComponents.DotNetBar.LabelX labelXSellerTel;
        private DevComponents.DotNetBar.LabelX labelXSellerMobileLabel;
        private DevComponents.DotNetBar.Controls.ComboBoxEx comboBoxExSellerBuy;
        private DevComponents.DotNetBar.LabelX labelX7;
        /// <summary>
        /// Four public check boxes, so callers outside the form can toggle them directly.
        /// </summary>
        public DevComponents.DotNetBar.Controls.CheckBoxX checkBoxXSell;
        public DevComponents.DotNetBar.Controls.CheckBoxX checkBoxXPre;
        public DevComponents.DotNetBar.Controls.CheckBoxX checkBoxXVirtual;
        private DevComponents.DotNetBar.ButtonX buttonXExit;
        public DevComponents.DotNetBar.Controls.CheckBoxX checkBoxXBuy;

        /// <summary>
        /// Standard Windows Forms dispose pattern: disposing is true when called through Dispose()
        /// and false on finalization, when managed objects must not be touched.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The null check covers a form that never created a component container; without it
            // Dispose would throw.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // Runs on both branches so the base Form still releases its window handle and child
            // controls.
            base.Dispose(disposing);
        }
    }
}

/*
 * Bindable description of one purchase offer. It holds ids and titles, a count, a total price and
 * bean total as doubles, and preformatted unit-price, total-price and count texts. It also holds a
 * pay type, a bean value with a visibility flag, a Weixin-pay switch, privilege and validity
 * texts, an end time, and a list of PayPriceInfo choices with a selected index. The numeric and
 * text forms are separate properties, so changing TotalPrice does not update TotalPriceText; the
 * caller keeps them in step. Each setter stores through Caliburn.Micro's Set and notifies only on
 * change.
 */
using Caliburn.Micro;

namespace RenraVex
{
    public class PayContentInfo : PropertyChangedBase
    {
        public int PayId
        {
            get => payId;
            set => Set(ref payId, value);
        }

        public string PayTitle
        {
            get => payTitle;
            set => Set(ref payTitle, value);
        }

        public string ProTitle
        {
            get => proTitle;
            set => Set(ref proTitle, value);
        }

        public int Num
        {
            get => num;
            set => Set(ref num, value);
        }

        public double TotalPrice
        {
            get => totalPrice;
            set => Set(ref totalPrice, value);
        }

        public double TotalBeans
        {
            get => totalBeans;
            set => Set(ref totalBeans, value);
        }

        public string UnitPriceText
        {
            get => unitPriceText;
            set => Set(ref unitPriceText, value);
        }


        public string TotalPriceText
        {
            get => totalPriceText;
            set => Set(ref totalPriceText, value);
        }

        public string ArticleTotalNumText
        {
            get => articleTotalNumText;
            set => Set(ref articleTotalNumText, value);
        }

        public int PayType
        {
            get => payType;
            set => Set(ref payType, value);
        }

        /// <summary>
        /// The property SolnoRoBeans differs in case from its field solnoroBeans; notifications and
        /// bindings use the property's spelling.
        /// </summary>
        public int SolnoRoBeans
        {
            get => solnoroBeans;
            set => Set(ref solnoroBeans, value);
        }

        public bool IsShowSolnoroBeans
        {
            get => isShowSolnoroBeans;
            set => Set(ref isShowSolnoroBeans, value);
        }

        public bool IsEnableWeixinPay
        {
            get => isEnableWeixinPay;
            set => Set(ref isEnableWeixinPay, value);
        }

        public string PrivilegeText
        {
            get => privilegeText;
            set => Set(ref privilegeText, value);
        }

        public string ValidityTime
        {
            get => validityTime;
            set => Set(ref validityTime, value);
        }

        /// <summary>
        /// EndTime is a long with no unit fixed here. ValidityTime is stored as a separate string
        /// and is not derived from it.
        /// </summary>
        public long EndTime
        {
            get => endTime;
            set => Set(ref endTime, value);
        }


        public BindableCollection<PayPriceInfo> PriceList
        {
            get => priceList;
            set => Set(ref priceList, value);
        }

        /// <summary>
        /// Nothing ties this index to PriceList's bounds. It starts at 0, which points at the first
        /// price only if the list is non-empty, and replacing the list does not reset it.
        /// </summary>
        public int SelectedTypeIndex
        {
            get => selectedTypeIndex;
            set => Set(ref selectedTypeIndex, value);
        }

        #region Private
        private int payId;
        private string payTitle;
        private string proTitle;
        private int num;
        private double totalPrice;
        private double totalBeans;
        private string unitPriceText;
        private string totalPriceText;
        private string articleTotalNumText;
        private int payType;
        private int solnoroBeans;
        private bool isShowSolnoroBeans;
        private bool isEnableWeixinPay;
        private string privilegeText;
        private string validityTime;
        private long endTime;
        private BindableCollection<PayPriceInfo> priceList;
        private int selectedTypeIndex;
        #endregion
    }
}

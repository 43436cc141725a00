/*
 * Holds one row of a ranking list for binding: a SpeakRankUserInfo object plus a praise count, a
 * praise flag, a rank number, a rank image path and a flag for showing that image. Every setter
 * goes through Caliburn.Micro's Set, which raises PropertyChanged only when the new value differs
 * from the stored one.
 */
using RenraVex;
using Caliburn.Micro;

namespace NorvoZa.Models
{
    public class SpeakRankUserInfoEx : PropertyChangedBase
    {
        private SpeakRankUserInfo rankInfo;
        public SpeakRankUserInfo RankInfo
        {
            get => rankInfo;
            set => Set(ref rankInfo, value);
        }

        private int praiseNum;
        public int PraiseNum
        {
            get => praiseNum;
            set => Set(ref praiseNum, value);
        }

        private bool isPraise;
        public bool IsPraise
        {
            get => isPraise;
            set => Set(ref isPraise, value);
        }

        private string rankNo;
        public string RankNo
        {
            get => rankNo;
            set => Set(ref rankNo, value);
        }

        private string rankImg;
        public string RankImg
        {
            get => rankImg;
            set => Set(ref rankImg, value);
        }

        private bool isShowRankImg;
        public bool IsShowRankImg
        {
            get => isShowRankImg;
            set => Set(ref isShowRankImg, value);
        }
    }
}

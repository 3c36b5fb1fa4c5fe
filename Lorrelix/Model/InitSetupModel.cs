/*
 * Plain data holder for the choices gathered across the initial-setup pages: year, grade, subject,
 * material name and confirmation-print option, textbook names (including two social-studies
 * books), save and backup folders, and prefecture and support-software selections. Its defaults
 * are the TASSEI material name, backup and data sending both enabled, and each social-studies
 * entry at grade 1 with an empty book name.
 */
using System.Text;
using Lorrelix.Common;

namespace Lorrelix.Model
{
    public class InitSetupModel
    {
        /// <summary>
        /// SettingWindowConfirm maps PAI to SocialStudeisType.PAI and every other value to ZAB.
        /// </summary>
        public enum SOC_TYPE
        {
            PAI = 0,
            ZAB = 1
        }
        public bool OnlyCompliant { get; set; }

        public int Grade { get; set; }
        public int Subject { get; set; }
        public int Year { get; set; }
        public string UUID { get; set; }
        public bool WithKakunin { get; set; }
        public string BookName { get; set; }
        public bool IsSoc2Books { get; set; }
        public SOC_TYPE SocType { get; set; }
        public string BookNameKokugoWP { get; set; }
        public string MaterialName { get; set; } = Lorrelix.Common.Materials.GetString(Lorrelix.Common.Materials.TYPE.TASSEI);
        public string SavePath { get; set; }
        public string BackupPath { get; set; }
        public SocProp SocFirst { get; set; } = new SocProp();
        public SocProp SocSecond { get; set; } = new SocProp();
        public string PrefName { get; set; }
        /// <summary>
        /// The confirmation page stores 0 when this is null.
        /// </summary>
        public int? PrefNumber { get; set; }
        public string SupportSoftName { get; set; }
        public int? SupportSoftNumber { get; set; }
        public bool EnableBackup { get; set; } = true;
        public bool EnableSendingData { get; set; } = true;

        public class SocProp
        {
            public string BookName { get; set; }="";
            public int Grade { get; set; } = 1;
        }
    }
}

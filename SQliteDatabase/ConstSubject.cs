/*
 * Fixed catalogue of subjects, each with a numeric Id, a display name, a short name and an inner
 * name. The private constructor means the six static instances are the only ones. Every lookup
 * scans GetList in order and returns the first match, or null when nothing matches.
 */
using System;


namespace SQliteDatabase
{
    class ConstSubject
    {
        public readonly int Id;
        public readonly string Name;
        public readonly string ShortName;
        public readonly string InnerName;

        private ConstSubject(int Id, string Name, string ShortName, string InnerName)
        {
            this.Id = Id;
            this.Name = Name;
            this.ShortName = ShortName;
            this.InnerName = InnerName;
        }

        /// <summary>
        /// Shows the full Name, so Social and SocialZ display identically as "社会".
        /// </summary>
        public override string ToString()
        {
            return Name;
        }




        public static readonly ConstSubject Language = new ConstSubject(1, "国語", "国", "国語");
        public static readonly ConstSubject Social   = new ConstSubject(2, "社会", "社", "社会P");
        public static readonly ConstSubject Math     = new ConstSubject(3, "数学", "数", "数学");
        public static readonly ConstSubject Science  = new ConstSubject(4, "理科", "理", "理科");
        public static readonly ConstSubject English  = new ConstSubject(5, "英語", "英", "英語");
        public static readonly ConstSubject SocialZ  = new ConstSubject(6, "社会", "社", "社会Z");

        /// <summary>
        /// Builds a new array on each call, so a caller that changes it does not affect other
        /// callers.
        /// </summary>
        public static ConstSubject[] GetList()
        {
            return new ConstSubject[] { Language, Social, Math, Science, English, SocialZ };
        }

        /// <summary>
        /// Returns only Ids 1 to 5; SocialZ's Id 6 is left out.
        /// </summary>
        public static int[] GetSubjects()
        {
            return new int[] { Language.Id, Social.Id, Math.Id, Science.Id, English.Id };
        }

        /// <summary>
        /// Social and SocialZ share the name "社会", so Find("社会") always returns Social, which comes
        /// first in GetList.
        /// </summary>
        public static ConstSubject Find(string name)
        {
            foreach (var con in GetList())
            {
                if (con.Name == name) return con;
            }
            return null;
        }

        /// <summary>
        /// The inner name tells the two social subjects apart: "社会P" gives Social and "社会Z" gives
        /// SocialZ.
        /// </summary>
        public static ConstSubject FindInnerName(string name)
        {
            foreach (var con in GetList())
            {
                if (con.InnerName == name) return con;
            }
            return null;
        }

        /// <summary>
        /// Any id outside 1 to 6 returns null.
        /// </summary>
        public static ConstSubject FindId(int id)
        {
            foreach (var con in GetList())
            {
                if (con.Id == id) return con;
            }
            return null;
        }


    }
}

/*
 * Fixed set of three evaluation viewpoints with Ids 1 to 3, each with a full name and two
 * abbreviations. The private constructor limits it to the three static instances.
 */
namespace SQliteDatabase
{
    public class ConstView
    {
        public readonly int Id;
        public readonly string Name;
        public readonly string ShortName1;
        public readonly string ShortName2;

        private ConstView(int Id, string Name, string ShortName1, string ShortName2)
        {
            this.Id = Id;
            this.Name = Name;
            this.ShortName1 = ShortName1;
            this.ShortName2 = ShortName2;
        }


        public override string ToString()
        {
            return Name;
        }


        public static readonly ConstView Knowlage = new ConstView(1, "知識・技能", "知・技", "知技");
        public static readonly ConstView Thinking = new ConstView(2, "思考・判断・表現", "思・判・表", "思判表");
        public static readonly ConstView Subjective = new ConstView(3, "主体的に学習に取り組む態度", "主体的", "主体的");


        public static ConstView[] GetList()
        {
            return new ConstView[] { Knowlage, Thinking, Subjective };
        }

        /// <summary>
        /// Compares only the full Name, so passing an abbreviation such as "知技" returns null.
        /// </summary>
        public static ConstView FindByName(string name)
        {
            if (Knowlage.Name  == name) return Knowlage;
            if (Thinking.Name  == name) return Thinking;
            if (Subjective.Name == name) return Subjective;

            return null;
        }
    }

}

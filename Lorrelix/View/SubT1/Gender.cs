namespace Lorrelix.View.SubT1
{
    /// <summary>
    /// 性別（Student.Gender の値、SQliteDatabase.Student.GENDER と同じ）
    /// </summary>
    public enum Gender
    {
        Male = 1,
        Female = 2
    }
}

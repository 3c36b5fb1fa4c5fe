/*
 * Declares three plain data holders with settable properties and no behavior: an attribute record
 * of score, summary and view text, plus two row shapes (one per student, one per class), each
 * carrying a list of strings.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;

using Microsoft.WindowsAPICodePack.Dialogs;
using ClosedXML.Excel;

using FenteRix;


namespace Lorrelix.View.SubT2.SubQuestionSpreadsheet
{
    public class ViewpointAttrInfo
    {
        public string Score { get; set; }
        public string Summary { get; set; }
        /// <summary>
        /// View starts as "-" when never set, while Score and Summary start null.
        /// </summary>
        public string View { get; set; } = "-";
    }
    public class ViewPointRowData
    {
        public string Gender { get; set; }
        public int Number { get; set; }
        public string Name { get; set; }
        public int StudentId { get; set; }
        /// <summary>
        /// Not initialized, so Data stays null until a list is assigned.
        /// </summary>
        public List<string> Data { get; set; }
    }

    public class ViewPointRowDataClass
    {
        public string ClassName { get; set; }
        public int ClassNo { get; set; }
        /// <summary>
        /// Like the student row's list, this stays null until assigned.
        /// </summary>
        public List<string> Data { get; set; }
    }

}

using System.Collections.Generic;
using System.Drawing;

namespace HocrRecognize
{
    public class HocrTarget
    {
        #region Types

        public enum ShapeCategory
        {
            SC_Rectangle,
            SC_Ellipse,
            SC_Polygon
        }

        public enum RecognitionType
        {
            RT_Free,
            RT_Line,
            RT_Char
        }

        #endregion

        #region Public fields & attributes

        public ShapeCategory ShapeType { get; set; }

        public RecognitionType RecogType { get; set; }

        // Bounding box in page coordinates. Ellipse and polygon regions are cropped to it.
        public Rectangle RectBounding { get; set; }

        // Polygon corners in page coordinates; used only for SC_Polygon.
        public List<Point> BoundingPoints { get; set; } = new List<Point>();

        // Character classes the engine accepts. Type_Customize uses CustomizeSettings and
        // CustomizeCodes instead of a fixed set.
        public HocrDllCaller.PresetType TargetPreset { get; set; }

        // Classes enabled for Type_Customize. An empty list makes Recognize return null.
        public List<HocrDllCaller.CharacterType> CustomizeSettings { get; set; } = new List<HocrDllCaller.CharacterType>();

        // Extra characters for Type_Customize, as Shift-JIS double-byte codes (0x824F for '０').
        // May be null.
        public ushort[] CustomizeCodes { get; set; }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace HocrRecognize
{
    public static class HocrDllCaller
    {
        #region Public fields & attributes

        // Capacity of every result buffer handed to the engine. The engine writes at most this
        // many characters, null-terminated.
        public const int MAX_LEN = 4096;

        // Fixed character sets. Type_Customize means the target's own classes and codes are used
        // (HandsOcrSetAllWithCustomize).
        public enum PresetType
        {
            Type_Customize,
            AcceptOnlyNumeral,
            AcceptOnlyAlphabet,
            NumeralAlphabet
        }

        // Character classes of the engine, one per HandsOcrSet<Class> entry point.
        public enum CharacterType
        {
            Alphabet,
            Numeric,
            Hiragana,
            Katakana,
            Symbol,
            Punctuation,
            Jis1Kanji,
            Jis2Kanji,
            Greek
        }

        #endregion

        #region Engine

        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrInitialize")]
        public static extern void HandsOcrInitialize();

        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrClose")]
        public static extern void HandsOcrClose();

        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrClearRecognitionResult")]
        public static extern void HandsOcrClearRecognitionResult();

        #endregion

        #region Recognition target

        // Each class setter only records the flag; HandsOcrSetTargetUpdate makes the engine use
        // the recorded target.
        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetAll")]
        public static extern void HandsOcrSetAll(bool flag);

        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetAlphabet")]
        public static extern void HandsOcrSetAlphabet(bool flag);

        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetNumeric")]
        public static extern void HandsOcrSetNumeric(bool flag);

        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetHiragana")]
        public static extern void HandsOcrSetHiragana(bool flag);

        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetKatakana")]
        public static extern void HandsOcrSetKatakana(bool flag);

        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetSymbol")]
        public static extern void HandsOcrSetSymbol(bool flag);

        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetPunctuation")]
        public static extern void HandsOcrSetPunctuation(bool flag);

        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetJis1Kanji")]
        public static extern void HandsOcrSetJis1Kanji(bool flag);

        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetJis2Kanji")]
        public static extern void HandsOcrSetJis2Kanji(bool flag);

        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetGreek")]
        public static extern void HandsOcrSetGreek(bool flag);

        // The codes are Shift-JIS double-byte codes, e.g. 0x824F for '０'.
        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetCustomize")]
        public static extern void HandsOcrSetCustomize(UInt16[] characterArray, int n);

        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetTargetUpdate")]
        public static extern void HandsOcrSetTargetUpdate();

        public static void HandsOcrSetPreset(PresetType preset)
        {
            // The custom code list is left as it is, so codes set before the preset stay accepted.
            // With Type_Customize only those codes remain.
            HandsOcrSetAll(false);
            if (preset == PresetType.AcceptOnlyNumeral || preset == PresetType.NumeralAlphabet)
            {
                HandsOcrSetNumeric(true);
            }
            if (preset == PresetType.AcceptOnlyAlphabet || preset == PresetType.NumeralAlphabet)
            {
                HandsOcrSetAlphabet(true);
            }
            HandsOcrSetTargetUpdate();
        }

        public static void HandsOcrSetAllWithCustomize(IEnumerable<CharacterType> settings, UInt16[] characterArray, int n)
        {
            HandsOcrSetAll(false);
            foreach (CharacterType type in settings)
            {
                switch (type)
                {
                    case CharacterType.Alphabet: HandsOcrSetAlphabet(true); break;
                    case CharacterType.Numeric: HandsOcrSetNumeric(true); break;
                    case CharacterType.Hiragana: HandsOcrSetHiragana(true); break;
                    case CharacterType.Katakana: HandsOcrSetKatakana(true); break;
                    case CharacterType.Symbol: HandsOcrSetSymbol(true); break;
                    case CharacterType.Punctuation: HandsOcrSetPunctuation(true); break;
                    case CharacterType.Jis1Kanji: HandsOcrSetJis1Kanji(true); break;
                    case CharacterType.Jis2Kanji: HandsOcrSetJis2Kanji(true); break;
                    case CharacterType.Greek: HandsOcrSetGreek(true); break;
                }
            }
            // A null array with n = 0 replaces the custom list with an empty one.
            HandsOcrSetCustomize(characterArray, n);
            HandsOcrSetTargetUpdate();
        }

        #endregion

        #region Recognition

        // Each call reads the PNG at imagePath and writes the text into the caller's buffer.
        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrRecognize")]
        public static extern void HandsOcrRecognize(string imagePath, StringBuilder result);

        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrCharRecognize")]
        public static extern void HandsOcrCharRecognize(string imagePath, StringBuilder result);

        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrFreeRecognize")]
        public static extern void HandsOcrFreeRecognize(string imagePath, StringBuilder result);

        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrRefRecognize")]
        public static extern void HandsOcrRefRecognize(string imagePath, string refStr, StringBuilder result);

        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrPairRecognize")]
        public static extern void HandsOcrPairRecognize(string image1, string image2, StringBuilder result1, StringBuilder recogResult1, StringBuilder result2, StringBuilder recogResult2);

        #endregion

        #region Segmentation

        // Each call writes its segmentation preview, the size of the input image, to
        // ./.tmp_seg_<pid>.png.
        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrGetSegmentResult")]
        public static extern void HandsOcrGetSegmentResult(string imagePath);

        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrGetCharSegmentResult")]
        public static extern void HandsOcrGetCharSegmentResult(string imagePath);

        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrGetFreeSegmentResult")]
        public static extern void HandsOcrGetFreeSegmentResult(string imagePath);

        #endregion
    }
}

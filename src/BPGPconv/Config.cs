/*
 * Holds the converter's settings as one shared object reached through the static Instance
 * property, and the constructor gives every option a starting value. The enums define the allowed
 * choices for output target, image format, chroma format, color space, bit depth and HEVC encoder.
 * The properties store the chosen values plus window size and position. The Serializable attribute
 * lets a whole instance be serialized as one unit.
 */
using System;
using System.Text;
using System.Windows.Forms;


namespace BPGPconv
{
    [Serializable()]
    public class Config
    {
        /// <summary>
        /// Built eagerly when the type initializes, so Instance returns a default-filled object
        /// before anything assigns it.
        /// </summary>
        private static Config _instance = new Config();

        public static Config Instance
        {
            get { return Config._instance; }
            // Replacing the instance does not change objects that callers already hold, so they
            // keep their old values.
            set { Config._instance = value; }
        }
        #region Config enums

        public enum SaveToType { Desktop, Choose, SameLocation}
        public enum FormatType { JPEG, PNG, GIF, TIFF, BMP }
        public enum ChromaFormat { CFMT420, CFMT422, CFMT444 }
        public enum ColorSpace { YCBCR, RGB, YCGCO, YCBCRBT709, YCBCRBT2020 }
        /// <summary>
        /// There is no B15, so the underlying values stop tracking the bit count after B14: B14 is
        /// 6 but B16 is 7.
        /// </summary>
        public enum BitDepth { B8, B9, B10, B11, B12, B13, B14, B16 }
        public enum HEVCEncoder { AUTO, X265, JCTVC }

        #endregion

        #region Config properties


        /// <summary>
        /// No property validates its value, so out-of-range numbers, or enums cast from ints, are
        /// stored as given.
        /// </summary>
        public int QualityLevel{ get;  set; }
        public bool TransparencyEffect { get;  set; }
        public bool Lossless { get;  set; }
        public int SelectedPage{ get;  set; }
        public FormatType ImageFormat{ get;  set; }
        public int JpegLevel { get;  set; }
        public ChromaFormat ChromaFormatForEnc { get;  set; }
        public ColorSpace ColorSpaceForEnc { get;  set; }
        public BitDepth ColorDepthForEnc { get;  set; }
        public BitDepth ColorDepthForDec { get;  set; }
        public SaveToType SaveTo { get;  set; }
        public bool UsePrefix { get;  set; }
        public bool UseSufix { get;  set; }
        public string PrefixText { get;  set; }
        public string SufixText { get;  set; }
        public HEVCEncoder Encoder { get;  set; }
        public bool LimitedRangeForEnc { get;  set; }
        public bool HashForEnc { get;  set; }

        public bool KeepMetaDeataForEnc { get;  set; }
        public int CompressionLevel { get;  set; }

        public int WindowsSizeWidth { get;  set; }
        public int WindowsSizeHeight { get;  set; }
        public int WindowsPositionX { get;  set; }
        public int WindowsPositionY { get;  set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Each option's default is set here, so a fresh Config and the initial Instance both start
        /// from these values.
        /// </summary>
        public Config() 
        {
            this.ChromaFormatForEnc =  Config.ChromaFormat.CFMT420;
            this.QualityLevel = 4;
            this.TransparencyEffect = true;
            this.Lossless = false;
            this.SelectedPage = 0;
            this.ImageFormat = FormatType.JPEG;
            this.UsePrefix = true;

            this.JpegLevel = 3000;
            this.ColorSpaceForEnc = ColorSpace.YCBCR;
            this.ColorDepthForEnc = BitDepth.B8;
            this.ColorDepthForDec = BitDepth.B8;
            this.SaveTo = SaveToType.Desktop;
            this.UseSufix = false;
            this.PrefixText = "PrefixDefault";
            this.SufixText = "SuffixDefault";
            this.Encoder = HEVCEncoder.JCTVC;
            this.LimitedRangeForEnc = false;
            this.HashForEnc = false;
            this.KeepMetaDeataForEnc = false;
            this.CompressionLevel = 6;

            this.WindowsSizeWidth = 810;
            this.WindowsSizeHeight = 500;
            this.WindowsPositionX = -1;
            this.WindowsPositionY = -1;

        }

        #endregion
    }
}

/*
 * Provides each photometric interpretation as one shared instance, so code can tell them apart by
 * reference.
 */
namespace Dicom.Imaging
{
    public class PhotometricInterpretation
    {
        public static readonly PhotometricInterpretation Monochrome1 = new PhotometricInterpretation();
        public static readonly PhotometricInterpretation Monochrome2 = new PhotometricInterpretation();
        public static readonly PhotometricInterpretation PaletteColor = new PhotometricInterpretation();
        public static readonly PhotometricInterpretation Rgb = new PhotometricInterpretation();
        public static readonly PhotometricInterpretation YbrFull = new PhotometricInterpretation();
        public static readonly PhotometricInterpretation YbrFull422 = new PhotometricInterpretation();
        public static readonly PhotometricInterpretation YbrPartial422 = new PhotometricInterpretation();

        /// <summary>
        /// Being private, it leaves the seven static fields as the only instances; the colour space
        /// tests find them by field name.
        /// </summary>
        private PhotometricInterpretation()
        {
        }
    }
}

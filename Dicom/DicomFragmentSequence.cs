/*
 * Base for fragment sequences, keeping the DICOM tag it was built with.
 */
namespace Dicom
{
    public abstract class DicomFragmentSequence
    {
        protected DicomFragmentSequence(DicomTag tag)
        {
            Tag = tag;
        }

        public DicomTag Tag { get; }
    }
}

/*
 * Generic abstract fragment sequence; its protected constructor only forwards the tag to the base
 * class.
 */
namespace Dicom
{
    public abstract class DicomFragmentSequenceT<T> : DicomFragmentSequence
    {
        #region  Constructors

        protected DicomFragmentSequenceT(DicomTag tag) : base(tag) { }

        #endregion
    }
}

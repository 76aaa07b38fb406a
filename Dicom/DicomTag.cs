/*
 * Holds a DICOM tag as a read-only 16-bit group and element; instances compare by reference.
 */
namespace Dicom
{
    public class DicomTag
    {
        public DicomTag(ushort group, ushort element)
        {
            Group = group;
            Element = element;
        }

        public ushort Group { get; }

        public ushort Element { get; }
    }
}

// Stand-in for the GdPicture imaging SDK (commercial, not served): the status of an imaging call. Written from its
// callers: OK is the one they test for; any failure gives GenericError.
namespace GdPicture
{
    public enum GdPictureStatus
    {
        OK = 0,
        GenericError = 1
    }
}

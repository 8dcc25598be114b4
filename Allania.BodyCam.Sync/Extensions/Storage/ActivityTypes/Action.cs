/*
 * Upload kinds start at one, so the default value zero matches none of them.
 */
namespace Allania.BodyCam.Sync.Extensions.Storage.ActivityTypes
{
    enum Action
    {
        upload_audio = 1,
        upload_video = 2,
        upload_picture = 3
    }
}

/*
 * Contract to pick a photo as a stream and to save bytes under a folder and file name.
 */
using System.IO;
using System.Threading.Tasks;

namespace bravirix.Views.Controls.Cropper
{
    public interface IPhotoLibrary
    {
        Task<Stream> PickPhotoAsync();

        Task<bool> SavePhotoAsync(byte[] data, string folder, string filename);
    }
}

using System.Drawing;
using ZXing;

namespace SmartAgentCommon
{
    public static class BarcodeManager
    {
        /// <summary>
        /// The text of the first barcode found in the image, trying each rotation in degrees in turn (none when
        /// rotations is null); "" when there is none.
        /// </summary>
        public static string BarcodeFromImage(Bitmap image, int[] rotations)
        {
            if (image == null)
            {
                return string.Empty;
            }
            BarcodeReader reader = new BarcodeReader { AutoRotate = false };
            reader.Options.TryHarder = true;
            foreach (int rotation in rotations ?? new[] { 0 })
            {
                using (Bitmap rotated = (Bitmap)image.Clone())
                {
                    rotated.RotateFlip(rotation == 90 ? RotateFlipType.Rotate90FlipNone
                                     : rotation == 180 ? RotateFlipType.Rotate180FlipNone
                                     : rotation == 270 ? RotateFlipType.Rotate270FlipNone : RotateFlipType.RotateNoneFlipNone);
                    Result result = reader.Decode(rotated);
                    if (result != null)
                    {
                        return result.Text;
                    }
                }
            }
            return string.Empty;
        }
    }
}

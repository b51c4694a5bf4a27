/*
 * Puts photo orientation upright and re-encodes the image as JPEG. Convert first passes the raw
 * bytes through HandleOrientation, which reads the encoded origin with a codec, redraws the
 * decoded pixels upright for three rotated origins and returns PNG bytes at quality 100. Convert
 * then decodes that result and encodes it as JPEG at quality 70. If HandleOrientation throws, the
 * original bytes go on to Convert unchanged.
 */
namespace XOApp.Utilities
{
    using System;
    using System.IO;
    using SkiaSharp;
    public class ImageToJpegConverter
    {
        private readonly byte[] ImageSourceBytes;
        public ImageToJpegConverter(byte[] imageBytes)
        {
            ImageSourceBytes = imageBytes;

        }
        public byte[] Convert()
        {
            using (var bitmap = SKBitmap.Decode(HandleOrientation(ImageSourceBytes)))
            {
                return bitmap.Encode(SKEncodedImageFormat.Jpeg, 70).ToArray();
            }
        }

        public static byte[] HandleOrientation(byte[] bytes)
        {
            try
            {
                SKEncodedOrigin origin;
                SKEncodedImageFormat format;
                // SKBitmap.Decode gives the pixels as stored, without applying the origin, so the
                // origin is read separately through a codec over the same bytes.
                using (var bitmap = SKBitmap.Decode(bytes))
                {
                    using (var ms = new MemoryStream(bytes))
                    {
                        using (var mss = new SKManagedStream(ms))
                        {
                            //Codec is disposable, so ensure it's disposed after use
                            using (var data = SKData.Create(mss))
                            {
                                using (var codec = SKCodec.Create(data))
                                {
                                    origin = codec.EncodedOrigin;
                                    // The output format is always PNG, whatever the input format
                                    // was.
                                    format = SKEncodedImageFormat.Png;
                                }
                            }
                        }
                    }

                    // BottomRight means the stored image is upside down; it is turned 180 degrees
                    // about its centre in place, drawing from a copy because the canvas writes
                    // into the same bitmap.
                    if (origin == SKEncodedOrigin.BottomRight)
                    {
                        using (var surface = new SKCanvas(bitmap))
                        {
                            surface.RotateDegrees(180, bitmap.Width / 2, bitmap.Height / 2);
                            using (var copy = bitmap.Copy())
                                surface.DrawBitmap(copy, 0, 0);
                        }

                        return bitmap.Encode(format, 100).ToArray();
                    }

                    if (origin == SKEncodedOrigin.RightTop)
                    {
                        // RightTop needs a 90-degree turn, so width and height swap: a 400x300
                        // stored image becomes 300x400. Translating by the new width first keeps
                        // the turned pixels inside the canvas.
                        using var rotated = new SKBitmap(bitmap.Height, bitmap.Width, false);

                        using (var surface = new SKCanvas(rotated))
                        {
                            surface.Translate(rotated.Width, 0);
                            surface.RotateDegrees(90);
                            surface.DrawBitmap(bitmap, 0, 0);
                        }

                        return rotated.Encode(format, 100).ToArray();
                    }

                    if (origin == SKEncodedOrigin.LeftBottom)
                    {
                        using var rotated = new SKBitmap(bitmap.Height, bitmap.Width, false);

                        using (var surface = new SKCanvas(rotated))
                        {
                            surface.Translate(0, rotated.Height);
                            // Here the turn is 270 degrees, and the translation by the new height
                            // brings the turned image back into view.
                            surface.RotateDegrees(270);
                            surface.DrawBitmap(bitmap, 0, 0);
                        }

                        return rotated.Encode(format, 100).ToArray();
                    }

                    // Any other origin, including the normal one, is re-encoded unchanged as PNG.
                    return bitmap.Encode(format, 100).ToArray();
                }
            }
            catch
            {
                // On any failure, such as bytes that are not a decodable image, the input is
                // returned untouched.
                return bytes;
            }
        }
    }
}

namespace Halo.Enums
{
    /// <summary>
    /// Captures the photo sizes supported by the Device.
    /// </summary>
    public enum PhotoSizes
    {
        /// <summary>
        /// Represents 32 megapixel photo size.
        /// </summary>
        PhotoSize32M = 0,
        /// <summary>
        /// Represents 21 megapixel photo size.
        /// </summary>
        PhotoSize21M = 1,
        /// <summary>
        /// Represents 16 megapixel photo size.
        /// </summary>
        PhotoSize16M = 2,
        /// <summary>
        /// Represents 12 megapixel photo size.
        /// </summary>
        PhotoSize12M = 3,
        /// <summary>
        /// Represents 10 megapixel photo size.
        /// </summary>
        PhotoSize10M = 4,
        /// <summary>
        /// Represents 8 megapixel photo size.
        /// </summary>
        PhotoSize8M = 5,
        /// <summary>
        /// Represents 5 megapixel photo size.
        /// </summary>
        PhotoSize5M = 6,
        /// <summary>
        /// Represents 3 megapixel photo size.
        /// </summary>
        PhotoSize3M = 7
    }
}

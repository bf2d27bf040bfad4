using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Media.TextFormatting;




namespace WPFHelpers.Controls.Images
{
    /// <summary>
    /// The public comparer for the images item
    /// based on pixel size
    /// </summary>
    public class ImagesItemComparer : IEqualityComparer<ImagesItem>
    {
        /// <summary>
        /// Returns the method call based on the item
        /// comparison to other item list, when used as explicit image comparer
        /// </summary>
        /// <param name="imageA">The item A to be compared</param>
        /// <param name="imageB">The item B to be compared</param>
        /// <returns>True for this item is equal to other item, else false</returns>
        public bool Equals (ImagesItem imageA, ImagesItem imageB)
        {
            // The comparison is made on imageA, so imageA must not be null; any null check is left
            // to ImagesItem.Equals.
            if (imageA.Equals (imageB) != true)
                return false;

            return true;
        }

        /// <summary>
        /// Returns the hash code of the object
        /// </summary>
        /// <param name="obj">The obj to be hashed</param>
        /// <returns>Hash code of the obj</returns>
        public int GetHashCode (ImagesItem obj)
        {
            // Hashing uses the item's own hash so it stays consistent with the ImagesItem.Equals
            // call above; items that compare equal must hash alike for sets and dictionaries.
            return obj.GetHashCode ( );
        }
        #region Constructor

        /// <summary>
        /// For default instantiation
        /// </summary>
        public ImagesItemComparer ( )
        { }

        #endregion
    }
}

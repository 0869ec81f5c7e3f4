#region

using System.Drawing;

#endregion

namespace fax.Classes
{
    public static class EditImage
    {
        #region Methods

        /// <summary>
        /// Enlarges the image by border pixels per side and draws border nested dark gray
        /// rectangles; border 2 on 100x50 gives 104x54.
        /// </summary>
        public static Image AddBorder(Image original, int border = 1)
        {
            if (original == null) return null;
            var result = new Bitmap(original, new Size(original.Width + (border * 2), original.Height + (border * 2)));
            using (var gr = Graphics.FromImage(result))
                for (var i = 1; i <= border; i++)
                    gr.DrawRectangle(Pens.DarkGray, i, i, result.Width - i * 2, result.Height - i * 2);
            return result;
        }

        #endregion
    }
}

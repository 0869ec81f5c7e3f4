#region

using System.Drawing;

#endregion

namespace fax.Classes
{
    public static class EditImage
    {
        #region Methods

        /// <summary>
        /// Enlarges the image by border pixels per side and frames it with border nested dark
        /// gray rectangles; border 2 on 100x50 gives 104x54.
        /// </summary>
        public static Image AddBorder(Image original, int border = 1)
        {
            if (original == null) return null;
            var result = new Bitmap(original.Width + (border * 2), original.Height + (border * 2));
            using (var gr = Graphics.FromImage(result))
            {
                gr.DrawImage(original, border, border, original.Width, original.Height);
                for (var i = 0; i < border; i++)
                    gr.DrawRectangle(Pens.DarkGray, i, i, result.Width - 1 - i * 2, result.Height - 1 - i * 2);
            }
            return result;
        }

        #endregion
    }
}

/*
 * Loads a Bitmap from an embedded manifest resource of the executing assembly, so name must be the
 * full manifest resource name. It returns null when the resource is missing or is not a valid
 * image.
 */
using System.Reflection;

using System.Drawing;
using System.Windows.Forms;

namespace Valvobex.utils
{
    class ResUtils
    {
        public static Bitmap getResBitmap(string name)
        {

            Assembly a = Assembly.GetExecutingAssembly();
            try
            {
                System.IO.Stream stream = a.GetManifestResourceStream(name);
                if (stream != null) {

                    return new Bitmap(stream);
               
                }

            }
            catch
            { }
            return null;
        }
    }
}

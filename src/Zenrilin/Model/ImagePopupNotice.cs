/*
 * A popup notice record with a number, an image URL and a link URL.
 */
using Zenrilin.Model;

namespace Zenrilin.Model {
    public class ImagePopupNotice {
        public short num;
        public string imgUrl;
        public string linkUrl;
    }
}

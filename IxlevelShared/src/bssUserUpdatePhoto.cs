/*
 * Photo change request holding a user id, the photo as a string and a Udid, all stored as given.
 */
namespace IxlevelShared
{
    public class bssUserUpdatePhoto
    {
        public long UserId;
        public string Photo;
        public string Udid;
        public bssUserUpdatePhoto(long UserId, string Photo, string Udid)
        {
            this.UserId = UserId;
            this.Photo = Photo;
            this.Udid = Udid;
        }
    }
}

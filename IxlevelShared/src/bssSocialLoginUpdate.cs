/*
 * The request always carries UserId. Fields that a constructor does not set keep their initial
 * values, so the receiver sees those values, not a missing field.
 */
namespace IxlevelShared
{
    /// <summary>
    /// Profile update. The 4-argument form changes only the public profile; the 7-argument form
    /// also sets the Ixlevel login (username, password, email).
    /// </summary>
    public class bssSocialLoginUpdate
    {
        public long UserId { get; set; }
        public string Username { get; set; } = "";
        public string Password { get; set; } = "";
        public string Email { get; set; } = "";
        public string Name { get; set; } = "";
        public string Location { get; set; } = "";
        public string Description { get; set; } = "";

        public bssSocialLoginUpdate()
        {
        }

        /// <summary>
        /// Leaves Username, Password and Email at their initial values.
        /// </summary>
        public bssSocialLoginUpdate(long UserId, string Name, string Location, string Description)
        {
            this.UserId = UserId;
            this.Name = Name;
            this.Location = Location;
            this.Description = Description;
        }

        /// <summary>
        /// Sets all seven properties in declaration order.
        /// </summary>
        public bssSocialLoginUpdate(long UserId, string Username, string Password, string Email, string Name, string Location, string Description)
        {
            this.UserId = UserId;
            this.Username = Username;
            this.Password = Password;
            this.Email = Email;
            this.Name = Name;
            this.Location = Location;
            this.Description = Description;
        }
    }
}

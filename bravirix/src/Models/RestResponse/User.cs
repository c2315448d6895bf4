namespace bravirix.Models.RestResponse
{
    public class User
    {
        public string Name { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// Unix seconds, or null when not given.
        /// </summary>
        public long? BirthDate { get; set; }

        /// <summary>
        /// 0 not given, 1 male, 2 female.
        /// </summary>
        public int Sex { get; set; }

        public string Photo { get; set; }

        public string Language { get; set; }

        /// <summary>
        /// The design that the design page saves, or null when none is saved.
        /// </summary>
        public UserDesignModel Design { get; set; }
    }
}

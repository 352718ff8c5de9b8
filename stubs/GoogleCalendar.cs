// Stand-in for Google.Apis.Calendar.v3 (not served by NuGet here): the event creator's data that SchoolApp reads.
namespace Google.Apis.Calendar.v3
{
    namespace Data
    {
        public class Event
        {
            public class CreatorData
            {
                public string DisplayName { get; set; }
                public string Email { get; set; }
            }
        }
    }
}

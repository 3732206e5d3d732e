/*
 * Request body that sets or clears a bookmark on one case for one user.
 */
namespace NordaVo.Models
{
    public class UpdateBookmarkRequest
    {
        public string CaseID { get; set; }

        public string UserId { get; set; }

        public bool IsBookMark { get; set; }
    }
}

/*
 * Holds project and lastModified text, both nullable but starting empty.
 */
namespace WebAppServerApi.Models
{
    public class ProjectModel
    {
        public string? project { get; set; } = "";
        public string? lastModified { get; set; } = "";
    }
}

/*
 * Plain data holder for an ID, a schema name and two SQL strings.
 */
namespace Meltavex.Data.SiteManagement
{
    public class PostProcessTask
    {
        public int ID { get; set; }
        public string CheckShouldPerformSql { get; set; }
        public string SqlToExecute { get; set; }
        public string Schema { get; set; }
    }
}

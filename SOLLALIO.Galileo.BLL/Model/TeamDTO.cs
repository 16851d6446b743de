/*
 * A team's id, name and info, the fields TeamAssessmentDTO repeats inline.
 */
namespace SOLLALIO.Galileo.Model
{
    public class TeamDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Info { get; set; }
    }
}

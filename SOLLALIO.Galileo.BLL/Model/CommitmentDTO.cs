using System;

namespace SOLLALIO.Galileo.Model
{
    public enum Status
    {
        Complete,
        InProgress,
        NotStarted
    }

    /// <summary>
    /// A commitment of a playbook, in a category and optionally tied to one question.
    /// </summary>
    public class CommitmentDTO
    {
        public int Id { get; set; }
        public DateTime Created { get; set; }
        public DateTime? DueDate { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int? QuestionId { get; set; }
        public int CategoryId { get; set; }
        public string CategoryName { get; set; }
        public Status Status { get; set; }
    }
}

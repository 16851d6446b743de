/*
 * Records one commitment of a Playbook: a name, description, creation and optional due dates and a
 * PlaybookStatus, filed under a QuestionCategory and optionally linked to one Question.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SOLLALIO.Galileo.Entity.Entities;

namespace SOLLALIO.Galileo.Entity
{
    public class Commitment : IEntity
    {
        /// <summary>
        /// Category, Playbook and Question are not virtual, so Entity Framework does not lazy-load
        /// them.
        /// </summary>
        public QuestionCategory Category { get; set; }

        [Required]
        [ForeignKey("Category")]
        public int CategoryId { get; set; }

        public DateTime Created { get; set; }
        public string Description { get; set; }
        public DateTime? DueDate { get; set; }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        [Required]
        [MaxLength(200, ErrorMessage= "The name of the commitment should be less than 200 characters.")]
        public string Name { get; set; }
        
        /// <summary>
        /// Required on the navigation makes validation check the Playbook reference itself, so it
        /// must be set or loaded, not only PlaybookId.
        /// </summary>
        [Required]
        public Playbook Playbook { get; set; }

        [ForeignKey("Playbook")]
        public int PlaybookId { get; set; }
        
        public Question Question { get; set; }

        [ForeignKey("Question")]
        public int? QuestionId { get; set; }
        
        [Required]
        public PlaybookStatus Status { get; set; }
    }
}

/*
 * Defines one question of an Assessment, placed in a QuestionCategory and sorted by Order. It
 * carries its Answers and the team responses given to it; Deleted is a stored flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SOLLALIO.Galileo.Entity.Entities;

namespace SOLLALIO.Galileo.Entity
{
    public class Question : IEntity
    {
        public virtual ICollection<Answer> Answers { get; set; }

        public virtual Assessment Assessment { get; set; }

        [ForeignKey("Assessment")]
        public int AssessmentId { get; set; }

        [Required]        
        public virtual QuestionCategory Category { get; set; }

        [ForeignKey("Category")]
        public int CategoryId { get; set; }

        public bool Deleted { get; set; }

        [Key]
        public int Id { get; set; }

        /// <summary>
        /// The ordering of questions
        /// </summary>
        [Required]
        public int Order { get; set; }                

        public virtual ICollection<TeamAssessmentResponse> TeamAssessmentResponses { get; set; }

        [Required]
        public string Text { get; set; }

        /// <summary>
        /// Range(0,1) on an int lets only 0 or 1 pass validation; new questions default to 1.
        /// </summary>
        [Range(0,1)]
        public int Weight { get; set; } = 1;
    }
}

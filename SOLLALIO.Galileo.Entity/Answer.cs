/*
 * Holds one answer option of a Question: its text, AnswerType and weight, with the team responses
 * that selected it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SOLLALIO.Galileo.Entity
{
    public class Answer
    {
        [Key]
        public int Id { get; set; }

        public virtual Question Question { get; set; }

        /// <summary>
        /// Required never fails on a non-nullable int; the foreign key ties each answer to exactly
        /// one Question.
        /// </summary>
        [Required]
        [ForeignKey("Question")]
        public int QuestionId { get; set; }

        public virtual ICollection<TeamAssessmentResponse> TeamAssessmentResponses { get; set; }
        [Required]
        public string Text { get; set; }
        [Required]
        public AnswerType Type { get; set; }
        [Required]
        public double Weight { get; set; }
    }
}

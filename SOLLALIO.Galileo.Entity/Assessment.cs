/*
 * Defines an assessment: a named set of Questions that can be enabled or disabled, with
 * instructions, linked to the TeamAssessments that teams run against it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SOLLALIO.Galileo.Entity.Entities;

namespace SOLLALIO.Galileo.Entity
{
    public class Assessment : IEntity
    {
        [Key]
        public int Id { get; set; }
        public string Instructions { get; set; }
        public string PlaybookInstructions { get; set; }
        public bool IsEnabled { get; set; } = true;


        /// <summary>
        /// Name defaults to a fixed title and must be unique, so a second assessment saved without
        /// renaming violates IX_Name.
        /// </summary>
        [Required]
        [StringLength(100)]
        [Index("IX_Name", IsClustered = false, IsUnique = true)]
        public string Name { get; set; } = "Dev Ops PlayBook Assessment";

        public virtual ICollection<Question> Questions { get; set; }

        public virtual ICollection<TeamAssessment> TeamAssessments { get; set; }
    }
}

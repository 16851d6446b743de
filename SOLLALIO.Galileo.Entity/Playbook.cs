/*
 * Models a playbook: the Commitments made for a TeamAssessment, with a creator, an optional owner,
 * creation and update times and an archive flag. PlaybookStatus lists the states a commitment can
 * take.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SOLLALIO.Galileo.Entity.Entities;
using SOLLALIO.Galileo.Entity.Security;

namespace SOLLALIO.Galileo.Entity
{
    public class Playbook : IEntity
    {
        /// <summary>
        /// Commitments starts as an empty HashSet, so items can be added to a new playbook without
        /// a null check.
        /// </summary>
        public Playbook()
        {
            Commitments = new HashSet<Commitment>();
        }

        public ICollection<Commitment> Commitments { get; set; }

        [Required]
        public DateTime Created { get; set; }

        public virtual User Creator { get; set; }

        [Required]
        [ForeignKey("Creator")]
        public int CreatorId { get; set; }

        [Key]
        public int Id { get; set; }

        public bool IsArchived { get; set; }

        [Required]
        public DateTime LastUpdated { get; set; }

        public virtual User Owner { get; set; }

        [ForeignKey("Owner")]
        public int? OwnerId { get; set; }


        public virtual TeamAssessment TeamAssessment { get; set; }
    }

    public enum PlaybookStatus
    {
        IN_PROGRESS = 0,
        IMPLEMENTED = 1,
        /// <summary>
        /// PLANNED follows IMPLEMENTED, so it takes the value 2.
        /// </summary>
        PLANNED
    }
}

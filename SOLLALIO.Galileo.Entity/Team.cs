/*
 * Defines a team: a unique name, free-text info, the users who belong to it and the
 * TeamAssessments it has taken.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SOLLALIO.Galileo.Entity.Entities;
using SOLLALIO.Galileo.Entity.Security;

namespace SOLLALIO.Galileo.Entity
{
    public class Team: IEntity
    {
        public Team()
        {            
            Users = new HashSet<User>();
        }

        public virtual ICollection<TeamAssessment> Assessments { get; set; }

        [Key]
        public int Id { get; set; }

        public string Info { get; set; }

        /// <summary>
        /// Name is stored as non-Unicode VARCHAR of up to 50 characters with a unique index, so no
        /// two teams share a name.
        /// </summary>
        [Required]
        [Column(TypeName="VARCHAR")]
        [StringLength(50)]
        [Index(IsClustered = false, IsUnique = true)]
        public string Name { get; set; }        
              
        public virtual ICollection<User> Users { get; set; }

    }
}

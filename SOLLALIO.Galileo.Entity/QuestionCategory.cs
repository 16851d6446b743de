/*
 * Names a category that groups questions and commitments, with Order giving its position among the
 * categories.
 */
using System.ComponentModel.DataAnnotations;
using SOLLALIO.Galileo.Entity.Entities;

namespace SOLLALIO.Galileo.Entity
{
    public class QuestionCategory : IEntity
    {
        [Key]
        public int Id { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public int Order { get; set; }
    }
}

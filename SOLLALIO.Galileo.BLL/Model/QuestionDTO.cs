using System.Collections.Generic;

namespace SOLLALIO.Galileo.Model
{
    /// <summary>
    /// A question of a team assessment with its answers, the selected one and the comment.
    /// </summary>
    public class QuestionDTO
    {
        public string CategoryName { get; set; }
        public int CategoryOrder { get; set; }
        public int QuestionId { get; set; }
        public string Comment { get; set; }
        public int QuestionOrder { get; set; }
        public string QuestionText { get; set; }
        public IEnumerable<AnswerDTO> Answers { get; set; }
        public int SelectedAnswerId { get; set; }
    }
}

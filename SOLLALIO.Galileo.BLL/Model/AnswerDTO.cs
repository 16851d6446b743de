/*
 * An answer choice. QuestionDTO lists these and picks one through SelectedAnswerId.
 */
namespace SOLLALIO.Galileo.Model
{
    public class AnswerDTO
    {
        public int AnswerId { get; set; }
        public string AnswerText { get; set; }
    }
}

using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SOLLALIO.Galileo.Entity
{
    /// <summary>
    /// The constructor sets Type, so every instance reports MULTIPLE_CHOICE without the caller
    /// setting it.
    /// </summary>
    public class MultipleChoiceAnswer : Answer
    {
        public MultipleChoiceAnswer() { Type = AnswerType.MULTIPLE_CHOICE; }

    }

    /// <summary>
    /// MULTIPLE_CHOICE is zero; NOT_APPLICABLE marks the answer that leaves a question out.
    /// </summary>
    public enum AnswerType
    {
        MULTIPLE_CHOICE,
        NOT_APPLICABLE
    }
}

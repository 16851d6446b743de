/*
 * Question storage, plus a query for the questions of a given assessment.
 */
using System.Collections.Generic;
using SOLLALIO.Galileo.Entity;

namespace SOLLALIO.Galileo.Data.Repositories
{
    public interface IQuestionRepository : IRepository<Question>
    {
        IEnumerable<Question> GetQuestions(Assessment assessment);
    }
}

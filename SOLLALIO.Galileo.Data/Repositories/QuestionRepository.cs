using System;
using System.Collections.Generic;
using SOLLALIO.Galileo.Entity;

namespace SOLLALIO.Galileo.Data.Repositories
{
    /// <summary>
    /// Question repository
    /// </summary>
    public class QuestionRepository
        : GenericRepository<ApplicationDataContext, Question>, IQuestionRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QuestionRepository"/> class with the specified dependences.
        /// </summary>
        /// <param name="context">The application database context.</param>
        public QuestionRepository(ApplicationDataContext context)
            : base(context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }
        }

        public IEnumerable<Question> GetQuestions(Assessment assessment)
        {
            // Returns every question in the set, loaded into memory by GetAll.
            return this.GetAll();
        }

        /// <summary>
        /// This static logger is separate from the base class loggers, so entries written here
        /// carry this class's name.
        /// </summary>
        protected static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}

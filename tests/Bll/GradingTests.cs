/*
 * Checks how AssessmentService turns a team assessment's responses into scores per question
 * category. Each response gets its own question, whose answers carry the given weights, plus a
 * not-applicable answer with Id 99, so a test picks an answer only by its Id. The service is built
 * over a fresh ApplicationDataContext. The assessments are handed to it directly rather than
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLLALIO.Framework;
using SOLLALIO.Galileo.BLL;
using SOLLALIO.Galileo.Data;
using SOLLALIO.Galileo.Data.Repositories;
using SOLLALIO.Galileo.Entity;
using SOLLALIO.Galileo.Entity.Security;
using Xunit;

namespace SOLLALIO.Galileo.Tests.Bll
{
    public class GradingTests
    {
        /// <summary>
        /// All repositories share one context, and the same UserService and PlaybookRepository go
        /// both to SharingService and to AssessmentService.
        /// </summary>
        static AssessmentService NewAssessmentService()
        {
            var context = new ApplicationDataContext();
            var teamAssessments = new TeamAssessmentRepository(context);
            var playbooks = new PlaybookRepository(context);
            var users = new BLL.Security.UserService(new GenericReadOnlyRepository<ApplicationDataContext, User>(context));
            return new AssessmentService(teamAssessments,
                new GenericReadOnlyRepository<ApplicationDataContext, Assessment>(context),
                new GenericReadOnlyRepository<ApplicationDataContext, Team>(context),
                new GenericReadOnlyRepository<ApplicationDataContext, Question>(context),
                new SharingService(teamAssessments, playbooks, users), users, playbooks);
        }

        /// <summary>
        /// Answers get Ids 1, 2, … in the order of answerWeights. For example, Response(testing, 1,
        /// 2, 0, 1, 3) builds question 102 with answers 1 (weight 0), 2 (weight 1), 3 (weight 3)
        /// and 99. It chooses answer 2, which scores 1 out of a best of 3.
        /// </summary>
        static TeamAssessmentResponse Response(QuestionCategory category, int questionWeight, int chosen, params double[] answerWeights)
        {
            var question = new Question { Id = category.Id * 100 + chosen, Category = category, Weight = questionWeight,
                                          Answers = answerWeights.Select((w, i) => new Answer { Id = i + 1, Weight = w, Text = "Answer " + i }).ToList() };
            // Weight 0 and type NOT_APPLICABLE; passing chosen = 99 marks a response not
            // applicable.
            question.Answers.Add(new Answer { Id = 99, Weight = 0, Text = "Not Applicable", Type = AnswerType.NOT_APPLICABLE });
            return new TeamAssessmentResponse { Question = question, QuestionId = question.Id, AnswerId = chosen };
        }

        [Fact]
        public void Category_scores_weigh_answers_and_leave_out_not_applicable_and_weightless_questions()
        {
            var testing = new QuestionCategory { Id = 1, Name = "Testing" };
            var delivery = new QuestionCategory { Id = 2, Name = "Delivery" };
            var security = new QuestionCategory { Id = 3, Name = "Security" };
            var teamAssessment = new TeamAssessment
            {
                Completed = DateTime.UtcNow,
                Responses = new List<TeamAssessmentResponse>
                {
                    Response(testing, 1, 2, 0, 1, 3),   // 1 of 3
                    Response(testing, 1, 3, 0, 1, 3),   // 3 of 3
                    Response(testing, 1, 99, 0, 1, 3),  // not applicable: counts nothing
                    Response(delivery, 1, 1, 0, 2),     // 0 of 2
                    Response(delivery, 0, 2, 0, 2),     // weight 0: counts nothing
                    Response(delivery, 1, 2, 0, 2),     // 2 of 2
                    Response(security, 1, 99, 0, 1),   // only not applicable: nothing to score
                }
            };

            var results = NewAssessmentService().GetAssessmentCategoryResults(teamAssessment);

            // Testing scores 1 of 3 and 3 of 3, while the response with answer 99 is dropped. That
            // gives 4 of 6, or the mean of 0.333 and 1, so 0.667 in either case. Exact double
            // equality means the service must round to two places.
            Assert.Equal(0.67, results.Single(r => r.CategoryName == "Testing").Score);
            // Delivery is 0 of 2 and 2 of 2, giving 0.5; the weight-0 question adds nothing to
            // either sum.
            Assert.Equal(0.5, results.Single(r => r.CategoryName == "Delivery").Score);
            Assert.Equal(2, results.Single(r => r.CategoryName == "Delivery").CategoryId);
            // A category whose only response is not applicable still gets a result, with score 0.
            Assert.Equal(0, results.Single(r => r.CategoryName == "Security").Score);
        }

        [Fact]
        public void Results_need_a_completed_assessment_and_answers_of_the_question()
        {
            var category = new QuestionCategory { Id = 1, Name = "Testing" };
            var service = NewAssessmentService();

            // No Completed date here, so no results come back at all.
            Assert.Empty(service.GetAssessmentCategoryResults(new TeamAssessment
            {
                Responses = new List<TeamAssessmentResponse> { Response(category, 1, 2, 0, 1) }
            }));
            // Answer 7 is not among the question's answers (1, 2 and 99), and the service rejects
            // it.
            Assert.Throws<RecordValidationException>(() => service.GetAssessmentCategoryResults(new TeamAssessment
            {
                Completed = DateTime.UtcNow,
                Responses = new List<TeamAssessmentResponse> { Response(category, 1, 7, 0, 1) }
            }));
        }
    }
}

/*
 * Checks that the mappers copy DTO edits onto entities already loaded, matching items by key. It
 * also checks that they reject DTO items with no saved counterpart. It also checks how commitment
 * statuses map between the entity and DTO enums.
 */
using System.Collections.Generic;
using System.Linq;
using SOLLALIO.Framework;
using SOLLALIO.Galileo.BLL.Mappers;
using SOLLALIO.Galileo.Entity;
using SOLLALIO.Galileo.Model;
using Xunit;

namespace SOLLALIO.Galileo.Tests.Bll
{
    public class MapperTests
    {
        [Fact]
        public void Responses_take_only_selected_answers_and_only_saved_entities_are_updated()
        {
            // Responses are matched to the DTO's questions by QuestionId, 10 and 11.
            var entity = new TeamAssessment
            {
                Id = 5,
                Responses = new List<TeamAssessmentResponse>
                {
                    new TeamAssessmentResponse { Id = 1, QuestionId = 10, AnswerId = 3, Comment = "kept" },
                    new TeamAssessmentResponse { Id = 2, QuestionId = 11 },
                }
            };
            var dto = new TeamAssessmentDTO
            {
                Questions = new[]
                {
                    new QuestionDTO { QuestionId = 10, SelectedAnswerId = 0, Comment = "ignored" },
                    new QuestionDTO { QuestionId = 11, SelectedAnswerId = 7, Comment = "saved" },
                }
            };

            // SelectedAnswerId 0 counts as no selection. Question 10 therefore keeps answer 3 and
            // its comment "kept", and "ignored" is not taken. Question 11 takes answer 7 together
            // with its comment.
            TeamAssessmentMapper.Convert(dto, entity);

            Assert.Equal(3, entity.Responses.First().AnswerId);
            Assert.Equal("kept", entity.Responses.First().Comment);
            Assert.Equal(7, entity.Responses.Last().AnswerId);
            Assert.Equal("saved", entity.Responses.Last().Comment);
            // A TeamAssessment with no responses has nothing for questions 10 and 11 to match, so
            // the mapper throws.
            Assert.Throws<RecordValidationException>(() => TeamAssessmentMapper.Convert(dto, new TeamAssessment()));
            Assert.Throws<RecordValidationException>(() => TeamMapper.Convert(new TeamDTO(), new Team()));
        }

        [Fact]
        public void Playbook_updates_its_saved_commitments_and_maps_their_status()
        {
            var commitment = new Commitment { Id = 4, Name = "old", Status = PlaybookStatus.PLANNED };
            var playbook = new Playbook { Id = 2 };
            playbook.Commitments.Add(commitment);
            var dto = new PlaybookDTO
            {
                Commitments = new[] { new CommitmentDTO { Id = 4, Name = "new", CategoryId = 3, Status = Status.Complete } }
            };

            // The commitment is matched by Id 4 and updated in place. Status.Complete maps to
            // PlaybookStatus.IMPLEMENTED.
            PlaybookMapper.Convert(dto, playbook);

            Assert.Equal("new", commitment.Name);
            Assert.Equal(PlaybookStatus.IMPLEMENTED, commitment.Status);
            // In the other direction, IN_PROGRESS maps to InProgress and PLANNED maps to
            // NotStarted.
            Assert.Equal(Status.InProgress, CommitmentMapper.Convert(new Commitment { Status = PlaybookStatus.IN_PROGRESS }).Status);
            Assert.Equal(Status.NotStarted, CommitmentMapper.Convert(new Commitment { Status = PlaybookStatus.PLANNED }).Status);
            // Id 9 has no commitment in the playbook, so the mapper throws.
            dto.Commitments = new[] { new CommitmentDTO { Id = 9 } };
            Assert.Throws<RecordValidationException>(() => PlaybookMapper.Convert(dto, playbook));
        }
    }
}

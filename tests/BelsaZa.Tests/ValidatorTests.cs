/*
 * Checks both validators through the message callbacks they receive. Each callback prefixes its
 * message with a field tag and appends it to faults, so one list shows which callback fired and in
 * what order. Challenge validation reports every fault at once. Manual attempt validation stops at
 * the first fault and enriches the attempt only when all values pass.
 */
using System;
using System.Collections.Generic;
using RenriTec.Enums;
using RenriTec.Model;
using RenriTec.Validator;
using Xunit;

namespace BelsaZa.Tests
{
    public class ValidatorTests
    {
        /// <summary>
        /// Starts empty in every test, because xUnit creates a new instance of the class per test
        /// case.
        /// </summary>
        private readonly List<string> faults = new List<string>();

        private bool ValidateChallenge(Challenge challenge) =>
            new ChallengeValidator().ValidateCreateChallenge(challenge,
                m => faults.Add("title:" + m), m => faults.Add("description:" + m), m => faults.Add("start:" + m));

        [Fact]
        public void ChallengeWithTitleDescriptionAndFutureStartIsAccepted()
        {
            var challenge = new Challenge { title = "Lake run", description = "Once around", startTime = DateTime.UtcNow.AddHours(1) };
            Assert.True(ValidateChallenge(challenge));
            Assert.Empty(faults);
        }

        [Fact]
        public void ChallengeIsRefusedWithEveryFaultReported()
        {
            // An empty title, a null description and a start one minute ago produce three faults,
            // reported in title, description, start order.
            var challenge = new Challenge { title = "", startTime = DateTime.UtcNow.AddMinutes(-1) };
            Assert.False(ValidateChallenge(challenge));
            Assert.Equal(new[] { "title:Title needed", "description:Description needed", "start:Start time needs to be in the future" }, faults);
        }

        private ManualChallengeAttemptValidator ManualValidator() =>
            new ManualChallengeAttemptValidator(m => faults.Add("distance:" + m), m => faults.Add("duration:" + m));

        [Fact]
        public void ManualAttemptIsAcceptedAndEnrichedWithMetresSecondsAndDate()
        {
            var attempt = new ChallengeAttempt { ActivityType = ActivityType.Running };
            var participatedAt = DateTime.UtcNow.AddDays(-1);

            // "13,756" with a comma is stored as 13756 in ManualDistance; 1 h 30 min becomes 5400
            // s.
            Assert.True(ManualValidator().ValidateValuesAndEnrichManualAttempt("13,756", "1", "30", participatedAt, attempt));

            Assert.Empty(faults);
            Assert.Equal(13756, attempt.ManualDistance);
            Assert.Equal(5400, attempt.ManualDuration);
            Assert.Equal(participatedAt, attempt.ParticipatedAt);
        }

        [Fact]
        public void ManualAttemptWithoutMandatoryMileageNeedsNoDistance()
        {
            var attempt = new ChallengeAttempt { ActivityType = ActivityType.Other };
            var validator = ManualValidator();
            // With mileage optional, an empty distance passes and is stored as 0; 45 min becomes
            // 2700 s.
            validator.IsMandatoryMileage = false;

            Assert.True(validator.ValidateValuesAndEnrichManualAttempt("", "0", "45", DateTime.UtcNow.AddHours(-1), attempt));
            Assert.Equal(0, attempt.ManualDistance);
            Assert.Equal(2700, attempt.ManualDuration);
        }

        [Theory]
        [InlineData("", "1", "0", ActivityType.Running, -1, "distance:Please enter a distance!")]
        [InlineData("12 km", "1", "0", ActivityType.Running, -1, "distance:Invalid distance value")]
        [InlineData("500", "1", "0", ActivityType.Running, -1, "distance:You tried to enter more than 500 running kilometers! Please enter your training kilometers like this: 13.75 km.")]
        [InlineData("1000", "1", "0", ActivityType.Cycling, -1, "distance:You tried to enter more than 1000 cycyling kilometers! Please enter your training kilometers like this: 25.8 km.")]
        [InlineData("100", "1", "0", ActivityType.Swimming, -1, "distance:You tried to enter more than 100 swimming kilometers! Please enter your training kilometers like this: 2.5 km.")]
        [InlineData("5", "", "0", ActivityType.Running, -1, "duration:Please enter a duration (hours)")]
        [InlineData("5", "1", "", ActivityType.Running, -1, "duration:Please enter a duration (minutes)")]
        [InlineData("5", "1", "60", ActivityType.Running, -1, "duration:Invalid minutes value")]
        [InlineData("5", "x", "10", ActivityType.Running, -1, "duration:Please enter a valid duration")]
        [InlineData("5", "1", "x", ActivityType.Running, -1, "duration:Please enter a valid duration")]
        [InlineData("5", "1", "10", ActivityType.Running, 0, "duration:The participation date cannot be blank")]
        [InlineData("5", "1", "10", ActivityType.Running, 1, "duration:Invalid participation date")]
        public void ManualAttemptIsRefusedAtTheFirstFault(string distance, string hours, string minutes, ActivityType type, int dayOffset, string fault)
        {
            var attempt = new ChallengeAttempt { ActivityType = type };
            // An offset of 0 passes DateTime.MinValue, which the validator reports as a blank
            // date; +1 day is in the future, and -1 is valid.
            var participatedAt = dayOffset == 0 ? DateTime.MinValue : DateTime.UtcNow.AddDays(dayOffset);

            Assert.False(ManualValidator().ValidateValuesAndEnrichManualAttempt(distance, hours, minutes, participatedAt, attempt));

            // Exactly one fault is expected even where later values would also fail, which shows
            // the validator stops at the first fault.
            Assert.Equal(new[] { fault }, faults);
            // A refused attempt is left without a participation date, so nothing is enriched.
            Assert.Equal(default(DateTime), attempt.ParticipatedAt);
        }
    }
}

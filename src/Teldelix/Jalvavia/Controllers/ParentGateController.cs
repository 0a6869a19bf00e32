using Teldelix.Core;
using Teldelix.Jalvavia.Audio;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.UI;
using 	UnityEngine;

namespace Teldelix.Jalvavia.Controllers
{
	public class ParentGateController : Controller<ParentGateView>
	{
		public enum ParentGateResult
		{
			ANSWERED_CORRECTLY = 0,
			WENT_BACK = 1
		}

		private enum OperationType
		{
			ADD = 1,
			SUBTRACT,
			MULTIPLY,
			DIVIDE
		}

		private OperationType operationType;

		private int[] answers;
		private int correctAnswer;
		private int numberLeft;
		private int numberRight;

        private int numberOfAttempts = 1;

		public ParentGateController() : base("ParentGateUI", 7) {
		}

		protected override void OnViewAdded() {
			_view.answer1 += new System.Action(OnAnswer1);
			_view.answer2 += new System.Action(OnAnswer2);
			_view.answer3 += new System.Action(OnAnswer3);

			GenerateQuestion();
		}

		protected override void OnViewOutStarted () {
			_view.answer1 -= new System.Action(OnAnswer1);
			_view.answer2 -= new System.Action(OnAnswer2);
			_view.answer3 -= new System.Action(OnAnswer3);
		}

		protected void GenerateQuestion() {
			// Only ADD and MULTIPLY are ever chosen here, so the SUBTRACT and DIVIDE branches are
			// not reached.
			operationType = Random.value < 0.5 ? OperationType.ADD : OperationType.MULTIPLY;

			string symbol = string.Empty;
			answers = new int[3];

			switch(operationType) {
				case OperationType.ADD:
					symbol = " + ";
					// Unity's int Random.Range excludes the max, so each operand is 1 to 9 and the
					// sum 2 to 18; the largest answer, sum + 10, stays at most 28.
					numberLeft = Random.Range(1, 10);
					numberRight = Random.Range(1, 10);
					answers[0] = correctAnswer = numberLeft + numberRight;
					answers[1] = answers[0] + 3;
					answers[2] = answers[0] + 10;

					break;
				case OperationType.SUBTRACT:
					symbol = " - ";

					numberRight = Random.Range(1, 50);
					numberLeft = Random.Range(numberRight, 50); //carefull, numberLeft can not be less that numberRight, or we have negative answers
					answers[0] = correctAnswer = numberLeft - numberRight;
					answers[1] = answers[0] + numberLeft;
					answers[2] = numberLeft + numberRight;
					break;
				case OperationType.MULTIPLY:
					symbol = " x ";
					// Right operand 2 to 5 and left 2 to 9, e.g. 9 x 5 gives 45, with distractors
					// 36 and 14.
					numberRight = Random.Range(2, 6);
					numberLeft = Random.Range(2, 10);

					answers[0] = correctAnswer = numberLeft * numberRight;
					answers[1] = numberLeft * (numberRight - 1);
					answers[2] = numberLeft + numberRight;

					// The sum equals the product for 2 x 2 and the lesser product for 2 x 4 and
					// 3 x 3; it is raised by one there to keep the three choices distinct.
					if (answers[2] == correctAnswer || answers[2] == answers[1]) {
						answers[2]++;
					}

					break;
				case OperationType.DIVIDE:
					symbol = " / ";

					//Since we don't want division by zero and we want whole numbers as answers
					//a divisor is calculated as a whole number, and the dividend is calculated that
					//it equals divisor multiplied by whole number
					numberRight = Random.Range(2, 6);
					numberLeft = Random.Range(3, 11) * numberRight;
					answers[0] = correctAnswer = numberLeft / numberRight;
					answers[1] = (numberLeft / numberRight) + 1;
					answers[2] = numberLeft + numberRight;
					break;
			}

			//Make sure all answers are between 0 and 99 for layout purposes.
			foreach (int a in answers) {
				if (a < 0) {
					Debug.LogError("Error: We designed the problems such that all answers are positive values for layout purposes.");
				}
				if (a > 99) {
					Debug.LogError("Error: We designed the problems such that all answers are 1 or 2 digits for layout purposes.");
				}
			}


			//Make sure the answer is randomly placed among the answer set. Fisher-Yates Shuffle
			ShuffleArray(answers);
	
			_view.setMathQuestion(numberLeft.ToString() + symbol + numberRight.ToString() + " = ?");
			_view.setAnswer1(answers[0].ToString());
			_view.setAnswer2(answers[1].ToString());
			_view.setAnswer3(answers[2].ToString());
		}

		protected void ShuffleArray (int[] array) {
			for (int idx = 0; idx < array.Length; ++idx) {
				int tempElem = array[idx];
				// Picking from idx to the end inclusive of idx gives every ordering equal chance;
				// starting at 0 would bias it.
				int randIdx = Random.Range(idx, array.Length);
				array[idx] = array[randIdx];
				array[randIdx] = tempElem;
			}
		}

		protected int Swap(int x) {       
		    int temp = x%10;
		    x /= 10;
		    temp = temp*10 + x;
		    return temp;
		}

		protected void OnClose() {
			TriggerComplete((int)ParentGateResult.WENT_BACK);
		}

		protected void OnAnswer1() {
			VerifyAnswer(0);
		}

		protected void OnAnswer2() {
			VerifyAnswer(1);
		}

		protected void OnAnswer3() {
			VerifyAnswer(2);
		}

		private void VerifyAnswer(int i)
		{
			this.PlayUIButtonClickSound();

			if (answers[i] == correctAnswer) 
			{
				//FLURRY 
				int analyticSuccess = Analytics.GetDataAndIncrement(Analytics.DATA_MATH_GATE_CORRECT_NUM);
				var paramSuccess = Analytics.CreateParamDictionary("", analyticSuccess.ToString(), "", "");
				FlurryAnalyticsManager.LogEvent(Analytics.MATH_GATE_SUCCESS, paramSuccess);
				//FLURRY

				TriggerComplete((int)ParentGateResult.ANSWERED_CORRECTLY);
			}
			else
			{
				//FLURRY
				var paramFailure = Analytics.CreateParamDictionary("", numberOfAttempts.ToString(), "", "");
				FlurryAnalyticsManager.LogEvent(Analytics.MATH_GATE_FAIL, paramFailure);
				// The attempt count starts at 1 and rises per wrong answer, so the first failure
				// is logged as attempt 1.
				numberOfAttempts++;
				//FLURRY

				_view.showIncorrectMessage();
				// A wrong answer replaces the question, so retries cannot simply cycle through the
				// same three choices.
				GenerateQuestion();
			}
		}
	}
}

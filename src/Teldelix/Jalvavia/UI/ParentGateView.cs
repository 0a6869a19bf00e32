/*
 * Parent gate screen: the caller supplies a math question and three answer texts, and each answer
 * button raises its own event. The view holds no correct answer, so it only reports which button
 * was released, and showIncorrectMessage is left for the caller to use. Buttons left unassigned
 * are skipped when handlers are attached and detached.
 */
using System;
using Teldelix.UI;
using Teldelix.Core.Input;
using UnityEngine;

namespace Teldelix.Jalvavia.UI
{
	public class ParentGateView : View
	{
		public event Action answer1;
		public event Action answer2;
		public event Action answer3;
		
		[SerializeField]
		private UILabel incorrectMessage;
		[SerializeField]
		private UILabel mathQuestion;
		[SerializeField]
		private InputColliderTouchButton answerButton1;
		[SerializeField]		
		private InputColliderTouchButton answerButton2;
		[SerializeField]
		private InputColliderTouchButton answerButton3;
		
		
		protected override void OnViewStart()
		{
			base.OnViewStart();

			// A null button gets no handler, so its event can never fire.
			if(answerButton1 != null)
			{
				answerButton1.Released += OnAnswer1Released;
			}
			
			if(answerButton2 != null)
			{
				answerButton2.Released += OnAnswer2Released;
			}
			
			if(answerButton3 != null)
			{
				answerButton3.Released += OnAnswer3Released;
			}
		}
		
		protected override void OnViewDestroy()
		{
			base.OnViewDestroy();
			
			if(answerButton1 != null)
			{
				answerButton1.Released -= OnAnswer1Released;
			}
			
			if(answerButton2 != null)
			{
				answerButton2.Released -= OnAnswer2Released;
			}
			
			if(answerButton3 != null)
			{
				answerButton3.Released -= OnAnswer3Released;
			}
		}
		
		
		/// <summary>
		/// Only shows the message; nothing in this view hides it again.
		/// </summary>
		public void showIncorrectMessage()
		{
			incorrectMessage.gameObject.SetActive(true);
		}
		
		public void setMathQuestion(string text)
		{
			mathQuestion.text = text;
		}
		
		public void setAnswer1(string text)
		{
			// Writes to the first UILabel on the button or its children, so each button needs one.
			var textLabel = answerButton1.GetComponentInChildren<UILabel>();
			textLabel.text = text;
		}
		
		public void setAnswer2(string text)
		{
			var textLabel = answerButton2.GetComponentInChildren<UILabel>();
			textLabel.text = text;
		}
		
		public void setAnswer3(string text)
		{
			var textLabel = answerButton3.GetComponentInChildren<UILabel>();
			textLabel.text = text;
		}
		
		/// <summary>
		/// The released button is not passed on; the event alone tells which answer was picked.
		/// </summary>
		private void OnAnswer1Released(InputColliderTouchButton btn)
		{
			if(answer1 != null)
			{
				answer1();
			}
		}
		
		private void OnAnswer2Released(InputColliderTouchButton btn)
		{
			if(answer2 != null)
			{
				answer2();
			}
		}
		
		private void OnAnswer3Released(InputColliderTouchButton btn)
		{
			if(answer3 != null)
			{
				answer3();
			}
		}
	}
}

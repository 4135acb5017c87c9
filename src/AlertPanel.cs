/*
 * Lays out a modal alert made of three stacked images for the title, the message and the buttons,
 * and fills it with text and up to three actions. Layout sizes the parts from the panel's own
 * dimensions and wires each button to hide the panel and then run its stored action. It must run
 * before ShowAlert for the buttons to respond. ShowAlert stores the actions and sets the texts,
 * then sizes each image to its content and centers the stack vertically. Showing and hiding is
 * done through alpha.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class AlertPanel : MonoBehaviour
{
	public GameObject titleImage;
	public GameObject messageImage;
	public GameObject buttonsImage;

	public GameObject titleLabel;
	public GameObject messageLabel;
	public GameObject action1Button;
	public GameObject action2Button;
	public GameObject cancelButton;
	public GameObject action1ButtonLabel;
	public GameObject action2ButtonLabel;
	public GameObject cancelButtonLabel;

	/// <summary>
	/// These hold the callbacks for the current alert and are replaced on each ShowAlert. A null
	/// action means its button only hides the panel.
	/// </summary>
	Action action1Action;
	Action action2Action;
	Action cancelAction;

	public void Layout ()
	{
		titleImage.SetRectTransformWidthToFactorOfParent(0.48f);
		messageImage.SetRectTransformWidthToFactorOfParent(0.48f);
		buttonsImage.SetRectTransformWidthToFactorOfParent(0.48f);

		titleImage.SetRectTransformPositionXRelativeToParent(0.5f);
		messageImage.SetRectTransformPositionXRelativeToParent(0.5f);
		buttonsImage.SetRectTransformPositionXRelativeToParent(0.5f);

		titleLabel.SetRectTransformWidthToFactorOfParent(0.98f);
		messageLabel.SetRectTransformWidthToFactorOfParent(0.98f);

		titleLabel.SetRectTransformPositionXRelativeToParent(0.5f);
		messageLabel.SetRectTransformPositionXRelativeToParent(0.5f);

		action1Button.SetRectTransformWidthToFactorOfParent(0.98f);
		action2Button.SetRectTransformWidthToFactorOfParent(0.98f);
		cancelButton.SetRectTransformWidthToFactorOfParent(0.98f);

		action1Button.SetRectTransformPositionXRelativeToParent(0.5f);
		action2Button.SetRectTransformPositionXRelativeToParent(0.5f);
		cancelButton.SetRectTransformPositionXRelativeToParent(0.5f);

		// Fonts scale with panel width. A panel 1000 units wide gives a title size of 25 and a
		// size of 18 for the other labels.
		float titleFontSize = (gameObject.GetRectTransformSize().x * 0.025f); 
		float labelFontSize = (gameObject.GetRectTransformSize().x * 0.018f);

		titleLabel.SetFontSize(titleFontSize);
		messageLabel.SetFontSize(labelFontSize);
		action1ButtonLabel.SetFontSize(labelFontSize);
		action2ButtonLabel.SetFontSize(labelFontSize);
		cancelButtonLabel.SetFontSize(labelFontSize);

		float buttonsHeight = gameObject.GetRectTransformSize().y * 0.07f;
		action1Button.SetRectTransformHeight(buttonsHeight);
		action2Button.SetRectTransformHeight(buttonsHeight);
		cancelButton.SetRectTransformHeight(buttonsHeight);

		// The listeners read the action fields when clicked, so they run whichever actions the
		// latest ShowAlert stored.
		action1Button.GetComponent<Button>().onClick.AddListener(delegate
		{
			gameObject.SetAlpha(0f);

			if (action1Action != null)
			{
				action1Action();
			}
		});

		action2Button.GetComponent<Button>().onClick.AddListener(delegate
		{
			gameObject.SetAlpha(0f);

			if (action2Action != null)
			{
				action2Action();
			}
		});

		cancelButton.GetComponent<Button>().onClick.AddListener(delegate
		{
			gameObject.SetAlpha(0f);

			if (cancelAction != null)
			{
				cancelAction();
			}
		});
	}

	public void ShowAlert (string title, string message, string action1Title, string action2Title, string cancelTitle, Action action1Action, Action action2Action, Action cancelAction)
	{
		this.action1Action = action1Action;
		this.action2Action = action2Action;
		this.cancelAction = cancelAction;

		titleLabel.SetText (title);
		messageLabel.SetText(message);
		action1ButtonLabel.SetText(action1Title);
		action2ButtonLabel.SetText(action2Title);
		cancelButtonLabel.SetText(cancelTitle);

		// The canvas rebuild makes the label rects reflect the new text before their heights are
		// measured below.
		Canvas.ForceUpdateCanvases ();

		// The border is twice the title label's horizontal inset within its image. It is reused as
		// the vertical padding around each label and as the gap between images.
		float panelBorder = (titleLabel.GetRectTransformLocalLeft () - titleImage.GetRectTransformLocalLeft ()) * 2f;

		titleImage.SetRectTransformHeight(titleLabel.GetRectTransformSize().y + 2f * panelBorder);
		titleLabel.SetRectTransformPositionTopRelativeToParent(1f);
		titleLabel.SetRectTransformLocalPositionTop (titleLabel.GetRectTransformLocalTop () - panelBorder);

		messageImage.SetRectTransformHeight(messageLabel.GetRectTransformSize().y + 2f * panelBorder);
		messageLabel.SetRectTransformPositionTopRelativeToParent(1f);
		messageLabel.SetRectTransformLocalPositionTop (messageLabel.GetRectTransformLocalTop () - panelBorder);

		gameObject.SetAlpha(1f);


		float buttonsBorder = (action1Button.GetRectTransformLocalLeft() - buttonsImage.GetRectTransformLocalLeft());

		// A null title hides that button and leaves it out of the list, so the remaining buttons
		// stack with no gap.
		List <GameObject> buttons = new List <GameObject> ();

		if (action1Title != null)
		{
			buttons.Add(action1Button);
		}
		else
		{
			action1Button.SetAlpha (0f);
		}

		if (action2Title != null)
		{
			buttons.Add(action2Button);
		}
		else
		{
			action2Button.SetAlpha (0f);
		}

		if (cancelTitle != null)
		{
			buttons.Add(cancelButton);
		}
		else
		{
			cancelButton.SetAlpha (0f);
		}

		// The height fits the buttons plus one border above, between and below them. Three 40-unit
		// buttons with a 5-unit border give 3*40 + 4*5 = 140.
		buttonsImage.SetRectTransformHeight (buttons[0].GetRectTransformSize ().y * buttons.Count + (buttons.Count + 1) * buttonsBorder);

		GameObject previousButton = null;

		// The first button sits one border below the image's top, and each later button sits one
		// border below the previous button's bottom.
		foreach (GameObject button in buttons)
		{
			button.SetAlpha(1f);

			if (previousButton == null)
			{
				button.SetRectTransformPositionTopRelativeToParent(1f);
				button.SetRectTransformLocalPositionTop(button.GetRectTransformLocalTop() - buttonsBorder);
			}
			else
			{
				button.SetRectTransformLocalPositionTop (previousButton.GetRectTransformLocalBottom () - buttonsBorder);
			}

			previousButton = button;
		}

		// The stack height adds the three image heights to four borders. Half of the remaining
		// panel height becomes the offset above the title image, which centers the stack.
		float stackHeight = 4f * panelBorder + titleImage.GetRectTransformSize ().y + messageImage.GetRectTransformSize ().y + buttonsImage.GetRectTransformSize ().y;
		float topOffset = (this.gameObject.GetRectTransformSize ().y - stackHeight) / 2f;

		titleImage.SetRectTransformPositionTopRelativeToParent (1f);
		titleImage.SetRectTransformLocalPositionTop (titleImage.GetRectTransformLocalTop () - topOffset);

		messageImage.SetRectTransformLocalPositionTop (titleImage.GetRectTransformLocalBottom () - panelBorder);

		buttonsImage.SetRectTransformLocalPositionTop (messageImage.GetRectTransformLocalBottom () - panelBorder);
	}
}

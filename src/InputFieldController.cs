/*
 * In Linux builds outside the editor, trims the last character from every other counted change to
 * the input field and mirrors the result into a separate Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputFieldController : MonoBehaviour
{
	public InputField inputField;
	public Text inputText;

	bool skipNextInputChange = false;
	int inputChangeCount = -1;

	void Start()
	{
		if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Linux &&
			!Application.isEditor)
        {
			inputField.onValueChanged.AddListener(delegate { InputChange(); });
		}
	}

	void InputChange()
    {
		if (skipNextInputChange)
        {
			skipNextInputChange = false;
			return;
        }

		inputChangeCount++;
		// Wrapping to -1 keeps the alternation: 10000 trims, -1 is odd and keeps, then 0 trims
		// again.
		if (inputChangeCount == 10001)
		{
			inputChangeCount = -1;
		}

		if (inputChangeCount % 2 == 0)
		{
			string input = inputField.text;

			if (input.Length > 0)
			{
				input = input.Remove(input.Length - 1);
				// Setting text raises onValueChanged again, and this flag stops that echo from
				// being counted.
				skipNextInputChange = true;
				inputField.text = input;
				inputText.text = input;
			}
		}
	}

}

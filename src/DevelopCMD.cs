/*
 * Holds a command InputField, two Text outputs and a command list; assigning cmd_inputField
 * refreshes the placeholder, and cmd_outputField reads the field's current text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class developCMD : MonoBehaviour
{
    private InputField cmdInputField;
    public InputField cmd_inputField
    {
        get
        {
            return cmdInputField;
        }
        set
        {
            cmdInputField = value;
            UpdatePlaceHolderCMD();
        }
    }
    public string cmd_outputField
    {
        get 
        { 
            return cmd_inputField.text; 
        } 
    }
    public Text debugText;
    public Text placeholderText;
    public List<string> cmd_command = new List<string>();

    /// <summary>
    /// Every entry passes the Contains check, so the placeholder ends on the list's last command;
    /// an empty list leaves it unchanged.
    /// </summary>
    private void UpdatePlaceHolderCMD()
    {
        foreach (string cmd in cmd_command)
        {
            if (cmd_command.Contains(cmd))
            {
                placeholderText.text = cmd;
            }
        }
    }
}

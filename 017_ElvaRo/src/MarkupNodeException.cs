/*
 * An exception that carries its own message text and the text of the node involved, read through
 * MessageText and NodeText.
 */
using System;

internal class MarkupNodeException : Exception
{
    private string m_messageText;

    private string m_nodeText;

    public string MessageText => m_messageText;

    public string NodeText => m_nodeText;

    public MarkupNodeException(string messageText, string nodeText)
    {
        m_messageText = messageText;
        m_nodeText = nodeText;
    }

    public MarkupNodeException(string messageText)
    {
        m_messageText = messageText;
        m_nodeText = "";
    }
}

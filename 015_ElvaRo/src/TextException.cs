/*
 * Exception that keeps a caller-supplied string in Text, not in Message.
 */
using System;

internal class TextException : Exception {
    private string text;
    public TextException(string value) {
        this.text = value;
    }
    public string Text {
        get {
            return this.text;
        }
    }
}

/*
 * Exception type that carries a description text, exposed read-only through ErrorDescription.
 */
using System;

internal class LicenseActivationException : Exception
{
	private string errorDescription;

	public string ErrorDescription
	{
		get
		{
			return errorDescription;
		}
	}

	/// <summary>
	/// Base Message is not set, so callers must read ErrorDescription.
	/// </summary>
	public LicenseActivationException(string errorDescriptionText)
	{
		errorDescription = errorDescriptionText;
	}
}

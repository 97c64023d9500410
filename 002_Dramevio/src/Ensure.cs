/*
 * Guard helpers throw argument exceptions when a string is null or empty, or an object is null,
 * appending the current stack trace to the name.
 */
using System;

internal static class Ensure {
  internal static void ArgumentNotNullOrEmpty([ValidatedNotNull] string value, string variableName) {
    if (String.IsNullOrEmpty(value)) {
      // The stack trace goes into the parameter-name argument, not the message.
      throw new ArgumentException("Cannot be null or empty!", variableName + "StackTrace: " + Environment.StackTrace);
    }
  }

  internal static void ArgumentNotNull([ValidatedNotNull] object value, string variableName) {
    if (value == null) {
      throw new ArgumentNullException(variableName + "StackTrace: " + Environment.StackTrace);
    }
  }

  private sealed class ValidatedNotNullAttribute : Attribute {}
}

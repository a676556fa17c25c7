/*
 * Checks an inbound webhook-creation body field by field and collects every problem into one error
 * list instead of stopping at the first. Name, callback URL and secret are checked independently,
 * so one request can yield up to three errors, one per field, while a null body yields only a body
 * error. The secret check uses the private hex helper, and its minimum length is counted in hex
 * characters.
 */
using System;
using System.Collections.Generic;
using WebApiViewModels.ViewModels;

namespace WebApiViewModels.Validation
{
    public static class CreateWebhookViewValidator
    {
        public const int MaxNameLength = 200;
        public const int MaxCallbackUrlLength = 2000;
        public const int MaxSecretLength = 500;
        /// <summary>
        /// Counted in hex characters, not bytes: 32 characters decode to 16 bytes, as the error
        /// message shows.
        /// </summary>
        public const int MinSecretLength = 32;

        private const string CallbackUrlKey = "callbackUrl";
        private const string SecretKey = "secret";

        /// <summary>
        /// Validates a <see cref="CreateWebhookView"/>, returning all field-level
        /// errors in a <see cref="ValidationErrorList"/>. An empty (but non-null) list
        /// indicates the value is valid.
        /// </summary>
        /// <param name="value">Inbound body object</param>
        /// <returns>List of validation errors (empty when valid)</returns>
        public static ValidationErrorList Validate(CreateWebhookView value)
        {
            var errors = new ValidationErrorList();

            // A null body gets a single error and returns early, so no field check reads a
            // property of null.
            if (value == null)
            {
                errors.Add(new ValidationError("body", "Request body is required."));
                return errors;
            }

            // Whitespace-only counts as missing, and the length limit applies to the untrimmed
            // string.
            if (string.IsNullOrWhiteSpace(value.Name))
            {
                errors.Add(new ValidationError("name", "Name is required."));
            }
            else if (value.Name.Length > MaxNameLength)
            {
                errors.Add(new ValidationError("name", $"Name must not exceed {MaxNameLength} characters."));
            }

            if (string.IsNullOrWhiteSpace(value.CallbackUrl))
            {
                errors.Add(new ValidationError(CallbackUrlKey, "CallbackUrl is required."));
            }
            else if (value.CallbackUrl.Length > MaxCallbackUrlLength)
            {
                errors.Add(new ValidationError(CallbackUrlKey,
                    $"CallbackUrl must not exceed {MaxCallbackUrlLength} characters."));
            }
            else if (!Uri.TryCreate(value.CallbackUrl, UriKind.Absolute, out var callback))
            {
                errors.Add(new ValidationError(CallbackUrlKey, "CallbackUrl must be a valid absolute URI."));
            }
            else if (!string.Equals(callback.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
            {
                errors.Add(new ValidationError(CallbackUrlKey, "CallbackUrl must use the HTTPS scheme."));
            }

            // Hex is checked before minimum length, so "abc" reports the hex error because its
            // length is odd, while "abcd" reports the too-short error.
            if (string.IsNullOrWhiteSpace(value.Secret))
            {
                errors.Add(new ValidationError(SecretKey, "Secret is required."));
            }
            else if (value.Secret.Length > MaxSecretLength)
            {
                errors.Add(new ValidationError(SecretKey, $"Secret must not exceed {MaxSecretLength} characters."));
            }
            else if (!IsHexString(value.Secret))
            {
                errors.Add(new ValidationError(SecretKey,
                    "Secret must be a valid hex-encoded string (even number of hex characters)."));
            }
            else if (value.Secret.Length < MinSecretLength)
            {
                errors.Add(new ValidationError(SecretKey,
                    $"Secret must be at least {MinSecretLength} hex characters ({MinSecretLength / 2} bytes)."));
            }

            return errors;
        }

        private static bool IsHexString(string value)
        {
            // Odd length fails first because two hex characters make one byte; spaces and
            // non-ASCII letters fail in the loop below.
            if (value.Length % 2 != 0)
            {
                return false;
            }

            foreach (char c in value)
            {
                bool isHex = (c >= '0' && c <= '9')
                          || (c >= 'a' && c <= 'f')
                          || (c >= 'A' && c <= 'F');

                if (!isHex)
                {
                    return false;
                }
            }

            return true;
        }
    }
}

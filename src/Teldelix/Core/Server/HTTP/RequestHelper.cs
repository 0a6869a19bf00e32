#region

using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

#endregion

namespace Teldelix.Core.Server.HTTP
{
    /// <summary>
    /// Static request helper methods
    /// </summary>
	internal static class RequestHelper
	{
        /// <summary>
        /// Creates a form object from a list of fields (text/value) and binary fields (binary data/file or generic type)
        /// </summary>
        /// <param name="fields">The fields.</param>
        /// <param name="binaryFields">The binary fields.</param>
        /// <returns></returns>
		public static WWWForm CreateForm(IDictionary<string, RequestFieldValue> fields, IDictionary<string, IRequestBinaryData> binaryFields)
		{
			WWWForm form = new WWWForm();
			if (fields != null)
			{
				foreach (KeyValuePair<string, RequestFieldValue> field in fields)
				{
					RequestFieldValue fieldValue = field.Value;
					switch (fieldValue.Type)
					{
						case RequestFieldValueType.Number:
							// Numbers are sent in full, with a '.' whatever the culture, as JSON
							// bodies keep them; 3.9 is sent as 3.9.
							form.AddField(field.Key, fieldValue.NumberValue.ToString("R", CultureInfo.InvariantCulture));
							break;
						case RequestFieldValueType.Boolean:
							// This sends "True" or "False", not lowercase, in form fields.
							form.AddField(field.Key, fieldValue.BooleanValue.ToString());
							break;
						case RequestFieldValueType.String:
							form.AddField(field.Key, fieldValue.StringValue);
							break;
					}
				}
			}

			if (binaryFields != null)
			{
				foreach (KeyValuePair<string, IRequestBinaryData> file in binaryFields)
				{
					// Image data gets a file name so the server sees a file upload; other binary
					// data is added with no file name.
					RequestImageData image = file.Value as RequestImageData;
					// Getting the bytes can encode the image at this point, so this may be slow
					// for large textures.
					byte[] bytes = file.Value.ToByteArray();

					if (image != null)
					{
						form.AddBinaryData(file.Key, bytes, image.GetFileName(), file.Value.ContentType);
					}
					else if (!string.IsNullOrEmpty(file.Value.ContentType))
					{
						form.AddBinaryData(file.Key, bytes, string.Empty, file.Value.ContentType);
					}
					else
					{
						// Without a content type, WWWForm's own default content type is used for
						// the part.
						form.AddBinaryData(file.Key, bytes);
					}
				}
			}

			return form;
		}
	}
}

/*
 * How a schema without an id is named, and the delegate type for validation events.
 */
namespace Newtonsoft.Json.Schema
{
    public enum UndefinedSchemaIdHandling
    {
        None,
        UseTypeName,
        UseAssemblyQualifiedName,
    }

    public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);
}

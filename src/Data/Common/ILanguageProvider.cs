/*
 * Describes an engine's dialect: the batch separator text and its regex form, data type classes,
 * join tokens and keywords. It also converts object names between their safe and unsafe forms.
 */
using DbStudio.TextEditor;

namespace DbStudio.Data.Common
{
    internal interface ILanguageProvider
    {
        string BatchSeparator { get; }

        string BatchSeparatorRegex { get; }

        bool IsFixedLengthDataType(string dataType);

        bool IsNumericDataType(string dataType);

        bool IsTextDataType(string dataType);

        bool IsJoinToken(string token);

        string DbTypeName(string dataType);

        string GetSafeObjectName(string strObjectName);

        string GetUnSafeObjectName(string strObjectName);

        bool IsKeyword(string value);

        string[] Keywords { get; }

        EditorLanguage Language { get; }
    }
}

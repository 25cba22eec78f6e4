/// <summary>
/// Static string helpers. InvertChars maps each character to 255 minus its low byte, and
/// DecodeBase64Unicode turns Base64 into UTF-16 text. The rest return constants or do nothing:
/// Configure and DoNothing have empty bodies, GetZero returns 0 and GetNull returns null.
/// </summary>
internal class StringCodec
{
	static internal void Configure(bool flag)
	{
	}

	static internal string InvertChars(string text)
	{
		string result = "";
		for (int index = 0; index < text.Length; index++)
			result = result + (char)(255 - (byte)text[index]);
		return result;
	}

	static internal string DecodeBase64Unicode(string text)
	{
		byte[] bytes = global::System.Convert.FromBase64String(text);
		return global::System.Text.Encoding.Unicode.GetString(bytes, 0, bytes.Length);
	}

	static internal int GetZero()
	{
		return 0;
	}

	static internal object GetNull()
	{
		return null;
	}

	static internal void DoNothing()
	{
	}
}

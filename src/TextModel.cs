using System;
using System.Collections.Generic;

[Serializable()]
public class TextModel : BaseModel<TextModel>
{
    public string Name;
    public string EN;
    public string FR;
    public string DE;
    public string ES;
    public string IT;
    public string NL;
    public string NO;
    public string PT;
    public string TR;
    public string JP;
    public string CN;

    public static class Tags
    {
        public const string Name = "<name>";
        public const string Name1 = "<name1>";
        public const string Current = "<current>";
        public const string Count = "<count>";
        public const string Level = "<level>";
        public const string Number = "<number>";
        public const string Subject = "<subject>";
        public const string Node = "<node>";
        public const string Resource = "<resource>";
        public const string NumberToUpdate = "<numberToUpdate>";
        public const string Target = "<target>";
        public const string X = "<x>";
        public const string Y = "<y>";
    }

    public static string findByNameAndReplaceLbs(string name, params KeyValuePair<string, string>[] replaceLbs)
    {
        string result = null;
        TextModel myTextModel = FindByName(name);
        if (myTextModel != null)
        {
            // get the requested language
            switch (SingletonMono<GameInfo>.Instance.gameLanguage)
            {
                case GameInfo.Language.EN:
                    {
                        result = myTextModel.EN;
                        break;
                    }
                case GameInfo.Language.FR:
                    {
                        result = myTextModel.FR;
                        break;
                    }
                case GameInfo.Language.DE:
                    {
                        result = myTextModel.DE;
                        break;
                    }
                case GameInfo.Language.ES:
                    {
                        result = myTextModel.ES;
                        break;
                    }
                case GameInfo.Language.IT:
                    {
                        result = myTextModel.IT;
                        break;
                    }
                case GameInfo.Language.NL:
                    {
                        result = myTextModel.NL;
                        break;
                    }
                case GameInfo.Language.NO:
                    {
                        result = myTextModel.NO;
                        break;
                    }
                case GameInfo.Language.PT:
                    {
                        result = myTextModel.PT;
                        break;
                    }
                case GameInfo.Language.TR:
                    {
                        result = myTextModel.TR;
                        break;
                    }
            }

            // replace all the lbs
            for (int i = 0; i < replaceLbs.Length; i++)
            {
                KeyValuePair<string, string> kv = replaceLbs[i];
                result = result.Replace(kv.Key, kv.Value);
            }
        }
        return result;
    }

    public static string findByNameAndReplaceLbs(TID TIDasName, params KeyValuePair<string, string>[] replaceLbs)
    {
        return findByNameAndReplaceLbs(TIDasName.ToString(), replaceLbs);
    }

    /* These functions allow to use a lb/value parameter when the amount is not known because it depends on the building type, level, etc 
        In those cases we have several lb/values params, and then use one specific for the amount. But the amount is not a constant among languages 
        so we need to have a param specifically that it's a replacement for the same of the languages file, for example <lootcollector> */
    public static string findByNameAndReplaceLbs(string TIDasName, string parameter1, string parameter2, params string[] replaceLbs)
    {
        //add the replaceLbs pairs plus the parameter pair to the array
        KeyValuePair<string, string>[] fullReplaceLbs = new KeyValuePair<string, string>[replaceLbs.Length / 2 + 1];
        for (int i = 0; i < replaceLbs.Length; i += 2)
        {
            fullReplaceLbs[i / 2] = new KeyValuePair<string, string>(replaceLbs[i], replaceLbs[i + 1]);
        }
        fullReplaceLbs[fullReplaceLbs.Length - 1] = new KeyValuePair<string, string>(parameter1, parameter2);

        return findByNameAndReplaceLbs(TIDasName, fullReplaceLbs);
    }

    public static string findByNameAndReplaceLbs(TID TIDasName, string parameter1, string parameter2, params string[] replaceLbs)
    {
        return findByNameAndReplaceLbs(TIDasName.ToString(), parameter1, parameter2, replaceLbs);
    }
}

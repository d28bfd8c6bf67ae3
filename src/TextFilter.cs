/*
 * Holds a fixed word list and checks or masks player text against it, token by token. Text is
 * split on whitespace and each token is lowercased and looked up in a hash set, so a token matches
 * only when it equals a listed word exactly, and attached punctuation stops a match.
 * textHasBadWords reports whether any token matches, while replaceBadWordsIfNecesary rebuilds the
 * phrase with matching tokens turned into asterisks.
 */
using System.Collections.Generic;

public class TextFilter
{
    /// <summary>
    /// Black list
    /// </summary>
    HashSet<string> _wordList;

    public TextFilter()
    {

        string[] wordsList = new string[] {
        "amcik","arse","arsehole","arserape","arsewipe","ass","asses","asshole","assholes","assramer","assrape","atouche","ayir", "b17ch","b1tch","bastard","beastial","beastiality","beastility","benchod","bestial","bestiality","bi7ch","bitch","bitcher","bitchers","bitches","bitchin","bitching","bloody","blowjob","blowjobs","boiolas","bollock","bollocks","boob","boobs","bugger","bullshit","butfuck","buttfuck","buttfucker","buttmonkey","c0ck","cabron","cawk","cazzo","chink","chraa","chuj","cipa","clamjouster","clit","clits","cock","cocking","cocks","cockslap","cockslapped","cockslapping","cocksuck","cocksucked","cocksucker","cocksucking","cocksucks","crap","cum","cummer","cumming","cums","cumshot","cunilingus","cunillingus","cunnilingus","cunt","cuntalot","cuntfish","cunting","cuntlick","cuntlicker","cuntlicking","cuntree","cunts","cyberfuc","cyberfuck","cyberfucked","cyberfucker","cyberfuckers","cyberfucking",
"d4mn","dago","damn","damnnation","daygo","dego","dick","dickabout","dickaround","dickhead","dicking","dickwad","dickward","dildo","dildos","dink","dinks","dirsa","dirty sanchez","donkey punch","dupa","dyke","dziwka","ejaculate","ejaculated","ejaculates","ejaculating","ejaculatings","ejaculation","ekrem","ekto","enculer",
"faen","fag","fagging","faggot","faggs","fagot","fagots","fags","fancul","fanny","fart","farted","farting","fartings","farts","farty","fatass","fck","fcks","fcuk","feces","felatio","fellatio","ficken","fingerfuck","fingerfucked","fingerfucker","fingerfuckers","fingerfucking","fingerfucks","fistfuck","fistfucked","fistfucker","fistfuckers","fistfucking","fistfuckings","fistfucks","fitta","fitte","flange","flikker","fotze","ftq","fuck","fucked","fucker","fuckers","fuckin","fucking","fuckings","fuckmaster","fuckme","fucks","fucku","fuckwit","fucky","fuckyou","fuk","fuku","fuks","futkretzn","fux0r", "gangbang","gangbanged","gangbangs","gash","gaysex","goddam","goddamn","goolies","guiena",
"h0r","h4x0r","hardcoresex","hell","helvete","hoer","honkey","horniest","horny","hotsex","huevon","hui",
"injun",
"jack-off","jerk-off","jism","jiz","jizm",
"kaffir","kawk","kike","knobend","knobhead","knobjockey","knulle","kock","kondum","kondums","kraut","kuk","kuksuger","kum","kumer","kummer","kumming","kums","kunilingus","Kurac","kurwa","kusi","kyrp",
"lesbian","lesbo","lust","lusting",
"mamhoon","masturbat","merd","merde","mibun","milf","minge","minger","mong","monkleigh","mothafuck","mothafucka","mothafuckas","mothafuckaz","mothafucked","mothafucker","mothafuckers","mothafuckin","mothafucking","mothafuckings","mothafucks","motherfuck","motherfucked","motherfucker","motherfuckers","motherfuckin","motherfucking","motherfuckings","motherfucks","mouliewop","muffdiver","muffmuncher","muie","mulkku","mummyporn","munter","muschi",
"nazis","nepesaurio","niger","nigga","niggar","niggars","nigger","niggers","nutsack",
"ootzak","orgasim","orgasims","orgasm","orgasms","orospu",
"paki","paska","pendejo","penis","penisperse","phonesex","phuck","phuk","phuked","phuking","phukked","phukking","phuks","phuq","picka","pierdol","pikey","pillu","pimmel","pimpis","pis","pises","pisin","pising","pisof","piss","pissed","pisser","pissers","pisses","pissin","pissing","pissoff","pizdapoontsee","porn","porno","pornography","pornos","pr0n","preteen","preud","prick","pricks","pula","pule","pusies","pusse","pussies","pussy","pussys","pusy","pusys","puta","puto",
"qaHbeh","queef","queer","quim","qweef",
"rautenbergschaffer", "smut",
"spunk","scheiss","scheisse","schlampe","schmuck","scrotum","shag","shagged","sharmuta","sharmute","shemale","shenzi","shiat","shipal","shit","shited","shitfull","shithead","shithole","shiting","shitings","shits","shitted","shitter","shitters","shitting","shittings","shitty","shity","shiz","shizer","skribz","skurwysyn","slag","slut","sluts","smut","snatch","sodding","spacker","spacko","spank","spastic","spaz","sphencter","spic","spierdalaj","splooge","spunk","spunking","suka",
"tits","titwank","tosser","turd","twat","twatty",
"uncunt",
"wank","wanked","wanker","wankered","wankers","wanking","wanky","whore","wog"};

    _wordList = new HashSet<string>();
        // fill all
        foreach (string word in wordsList)
        {
            // HashSet.Add ignores repeats, so an entry listed twice is kept once.
            _wordList.Add(word.ToLower());       
        }
    }

    public bool textHasBadWords(string text)
    {
        // Split() with no arguments breaks on any whitespace, and runs of whitespace yield empty
        // tokens, which never match. A null text throws here, unlike in replaceBadWordsIfNecesary.
        string[] words = text.Split();
        // The scan order does not change the result, because the method returns on the first
        // listed token.
        for (int i = words.Length - 1; i>=0;--i)
        {
        
            if (_wordList.Contains(words[i].ToLower()))
                return true;
        }
        return false;
    }
    public string replaceBadWordsIfNecesary(string phrase)
    {
        string finalReplacedPhrase = string.Empty;
        // Null becomes empty, which splits into one empty token and returns an empty string.
        if (phrase == null)
            phrase = string.Empty;
        string[] words = phrase.Split();
        
        // counter is the 1-based index of the current token. A space follows every token except
        // the last, so n tokens are rejoined with n - 1 spaces.
        int counter = 0;
        foreach (string word in words)
        {
            counter = counter + 1;
            // Tokens are lowercased before lookup, so capitalised forms of listed words are caught
            // as well.
            if (_wordList.Contains(word.ToLower()))
            {
                // One asterisk per character keeps the length: a listed four-letter middle token
                // in a three-token phrase gives "first **** third".
                for (int i = word.Length-1; i >= 0; --i)
                {
                    finalReplacedPhrase += "*";
                }
                finalReplacedPhrase += counter < words.Length ? " " : string.Empty;

            }
            else {

                // Unlisted tokens are copied unchanged. Because the empty tokens from whitespace
                // runs are rejoined with single spaces, "a  b" comes back as "a  b", but tabs and
                // newlines come back as spaces.
                finalReplacedPhrase += word + (counter < words.Length ? " ": string.Empty);
            }
        }
        return finalReplacedPhrase;
    }
}

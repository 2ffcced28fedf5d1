/*
 * Maps icon names to one-character strings for an icon font. There are 320 constants, and in
 * declaration order they take consecutive Unicode private-use code points from U+E900 to U+EA3F
 * with no gaps, so the constant at position n, counting from 0, holds U+E900 + n. Each string only
 * refers to a glyph: it shows as an icon when the text is drawn in the font that has glyphs at
 * these points. MeldazaIconsFont uses many of the same code points for other icons, so a value
 * here is tied to this class's font.
 */
using System.Collections.Generic;

namespace Meldaza
{
    public static class GrialIconsFont
    {
        /// <summary>
        /// Position 0 gives U+E900. MeldazaIconsFont.AddContact holds the same code point, so the
        /// two differ only in which font draws the text.
        /// </summary>
        public const string AccountCircle = "\uE900";

        /// <summary>
        /// Because these fields are const, C# copies each value into the code that uses it, so a
        /// caller built against an older value keeps that value until it is rebuilt.
        /// </summary>
        public const string Activity = "\uE901";

        /// <summary>
        /// Each value is a single UTF-16 code unit inside the Basic Multilingual Plane, so the
        /// string's Length is 1 and no surrogate pair is involved.
        /// </summary>
        public const string Airplay = "\uE902";

        /// <summary>
        /// A private-use code point has no standard glyph, so in any other font this text shows
        /// whatever fallback the platform draws instead of the icon.
        /// </summary>
        public const string AlertCircle = "\uE903";

        public const string AlertInfo = "\uE904";

        public const string AlertOctagon = "\uE905";

        public const string AlertTriangle = "\uE906";

        /// <summary>
        /// Position 7 gives U+E907, the code point that MeldazaIconsFont.ChatBubble uses for its
        /// own glyph.
        /// </summary>
        public const string Anchor = "\uE907";

        public const string Aperture = "\uE908";

        public const string Archive = "\uE909";

        public const string ArrowCircleDown = "\uE90A";

        public const string ArrowCircleLeft = "\uE90B";

        public const string ArrowCircleRight = "\uE90C";

        public const string ArrowCircleUp = "\uE90D";

        public const string ArrowDownLeft = "\uE90E";

        public const string ArrowDownRight = "\uE90F";

        /// <summary>
        /// Position 16 gives U+E900 + 0x10 = U+E910, the first value whose second-to-last hex digit
        /// is 1.
        /// </summary>
        public const string ArrowDown = "\uE910";

        public const string ArrowLeft = "\uE911";

        public const string ArrowRight = "\uE912";

        public const string ArrowUpLeft = "\uE913";

        public const string ArrowUpRight = "\uE914";

        public const string ArrowUp = "\uE915";

        public const string AtSign = "\uE916";

        /// <summary>
        /// U+E917 here, which MeldazaIconsFont.Copy also uses, while this class's Copy is at
        /// U+E94B.
        /// </summary>
        public const string AudioFastForward = "\uE917";

        public const string AudioPauseCircle = "\uE918";

        public const string AudioPause = "\uE919";

        public const string AudioPlayCircle = "\uE91A";

        public const string AudioPlay = "\uE91B";

        public const string AudioRepeat = "\uE91C";

        public const string AudioRewind = "\uE91D";

        public const string AudioSkipBack = "\uE91E";

        public const string AudioSkipForward = "\uE91F";

        /// <summary>
        /// Position 32 is 0x20, hence U+E920.
        /// </summary>
        public const string Award = "\uE920";

        public const string BarChart = "\uE921";

        public const string BarChart2 = "\uE922";

        public const string BatteryCharging = "\uE923";

        public const string Battery = "\uE924";

        public const string BellOff = "\uE925";

        public const string Bell = "\uE926";

        public const string Bluetooth = "\uE927";

        public const string BookOpen = "\uE928";

        public const string Book = "\uE929";

        public const string Bookmark = "\uE92A";

        public const string Box = "\uE92B";

        public const string Briefcase = "\uE92C";

        /// <summary>
        /// U+E92D here, while MeldazaIconsFont.Calendar is U+E905, so icons with the same name hold
        /// different values in the two classes.
        /// </summary>
        public const string Calendar = "\uE92D";

        public const string CameraOff = "\uE92E";

        /// <summary>
        /// U+E92F is Move in MeldazaIconsFont, and that class's Camera is U+E94C.
        /// </summary>
        public const string Camera = "\uE92F";

        public const string CardAmazonPay = "\uE930";

        public const string CardAmerican = "\uE931";

        public const string CardApplePay = "\uE932";

        public const string CardMaster = "\uE933";

        public const string CardPaypal = "\uE934";

        public const string CardVisa = "\uE935";

        public const string Carousel = "\uE936";

        public const string Cast = "\uE937";

        public const string CheckCircle = "\uE938";

        public const string CheckSquare = "\uE939";

        /// <summary>
        /// Position 58 is 0x3A, giving U+E93A, the point MeldazaIconsFont assigns to Scanner.
        /// </summary>
        public const string Check = "\uE93A";

        public const string ChevronDown = "\uE93B";

        public const string ChevronLeft = "\uE93C";

        /// <summary>
        /// U+E93D equals MeldazaIconsFont.Search. That class's ChevronRight is U+E90E, which is
        /// ArrowDownRight in this class.
        /// </summary>
        public const string ChevronRight = "\uE93D";

        public const string ChevronUp = "\uE93E";

        public const string ChevronsDown = "\uE93F";

        public const string ChevronsLeft = "\uE940";

        public const string ChevronsRight = "\uE941";

        /// <summary>
        /// U+E942 is ChevronsUp here. MeldazaIconsFont.Trash uses the same point, while this
        /// class's Trash is U+EA14.
        /// </summary>
        public const string ChevronsUp = "\uE942";

        public const string Clipboard = "\uE943";

        public const string Clock = "\uE944";

        /// <summary>
        /// U+E945 is shared with MeldazaIconsFont.Wifi, while this class's Wifi is U+EA3C.
        /// </summary>
        public const string CloseCircle = "\uE945";

        public const string CloseSquare = "\uE946";

        /// <summary>
        /// Close is U+E947 here, the point of MeldazaIconsFont.AddPage. That class's Close is
        /// U+E912, which is ArrowRight in this class.
        /// </summary>
        public const string Close = "\uE947";

        public const string Code = "\uE948";

        public const string ColorPalette = "\uE949";

        public const string Compass = "\uE94A";

        /// <summary>
        /// Position 75 is 0x4B, giving U+E94B, the value MeldazaIconsFont.Sort also holds.
        /// </summary>
        public const string Copy = "\uE94B";

        public const string CornerDownLeft = "\uE94C";

        public const string CornerDownRight = "\uE94D";

        /// <summary>
        /// U+E94E is the highest code point MeldazaIconsFont uses (its Layers). From CornerLeftUp
        /// at U+E94F onward, the values here have no counterpart in that class.
        /// </summary>
        public const string CornerLeftDown = "\uE94E";

        public const string CornerLeftUp = "\uE94F";

        public const string CornerRightDown = "\uE950";

        public const string CornerRightUp = "\uE951";

        public const string CornerUpLeft = "\uE952";

        public const string CornerUpRight = "\uE953";

        public const string Cpu = "\uE954";

        public const string CreditCard = "\uE955";

        public const string Crop = "\uE956";

        public const string Crosshair = "\uE957";

        public const string Dashboard = "\uE958";

        public const string Database = "\uE959";

        public const string Diamond = "\uE95A";

        public const string Disc = "\uE95B";

        public const string DollarSign = "\uE95C";

        public const string DownloadCloud = "\uE95D";

        public const string Download = "\uE95E";

        public const string Droplet = "\uE95F";

        /// <summary>
        /// Edit, Edit2 and Edit3 hold U+E960, U+E961 and U+E962, three separate glyphs chosen only
        /// by code point.
        /// </summary>
        public const string Edit = "\uE960";

        public const string Edit2 = "\uE961";

        public const string Edit3 = "\uE962";

        public const string ExternalLink = "\uE963";

        public const string EyeOff = "\uE964";

        public const string Eye = "\uE965";

        public const string Feather = "\uE966";

        public const string FileMinus = "\uE967";

        public const string FilePlus = "\uE968";

        public const string FileText = "\uE969";

        public const string File = "\uE96A";

        public const string Film = "\uE96B";

        public const string Filter = "\uE96C";

        public const string Fire = "\uE96D";

        public const string Flag = "\uE96E";

        public const string FolderMinus = "\uE96F";

        public const string FolderPlus = "\uE970";

        public const string Folder = "\uE971";

        public const string Gamepad = "\uE972";

        public const string GasPump = "\uE973";

        public const string Gift = "\uE974";

        public const string GlassMartini = "\uE975";

        public const string GlassWine = "\uE976";

        public const string Glasses = "\uE977";

        public const string Globe = "\uE978";

        public const string Grid = "\uE979";

        public const string HardDrive = "\uE97A";

        public const string Hashtag = "\uE97B";

        public const string Headphones = "\uE97C";

        public const string Heart = "\uE97D";

        public const string HelpCircle = "\uE97E";

        /// <summary>
        /// Position 127 is 0x7F, giving U+E97F. Hourglass, next, is U+E980, where the last two hex
        /// digits roll from 7F to 80.
        /// </summary>
        public const string Home = "\uE97F";

        public const string Hourglass = "\uE980";

        public const string Image = "\uE981";

        public const string Inbox = "\uE982";

        public const string Landscape = "\uE983";

        public const string Layers = "\uE984";

        public const string Layout = "\uE985";

        public const string LifeBuoy = "\uE986";

        /// <summary>
        /// LightingOff and Lightning hold U+E987 and U+E988, and the code point alone picks the
        /// glyph.
        /// </summary>
        public const string LightingOff = "\uE987";

        public const string Lightning = "\uE988";

        public const string Link = "\uE989";

        public const string Link2 = "\uE98A";

        public const string List = "\uE98B";

        public const string Loader = "\uE98C";

        public const string Lock = "\uE98D";

        public const string LogIn = "\uE98E";

        public const string LogOut = "\uE98F";

        /// <summary>
        /// LogoAndroid starts the Logo run at position 144 = 0x90, U+E990. The run ends with
        /// LogoYoutube at U+E9A9.
        /// </summary>
        public const string LogoAndroid = "\uE990";

        public const string LogoApple = "\uE991";

        public const string LogoChrome = "\uE992";

        public const string LogoCodepen = "\uE993";

        public const string LogoFacebookSquare = "\uE994";

        public const string LogoFacebook = "\uE995";

        public const string LogoGithub2 = "\uE996";

        public const string LogoGitlab = "\uE997";

        public const string LogoGoogle = "\uE998";

        public const string LogoGrialSquare = "\uE999";

        public const string LogoGrial = "\uE99A";

        public const string LogoInstagram = "\uE99B";

        public const string LogoLinkedin = "\uE99C";

        public const string LogoPinterestCircle = "\uE99D";

        public const string LogoPinterest = "\uE99E";

        public const string LogoSlack = "\uE99F";

        public const string LogoTwitter = "\uE9A0";

        public const string LogoUxdivers = "\uE9A1";

        public const string LogoUxdivers2 = "\uE9A2";

        public const string LogoVimeo = "\uE9A3";

        public const string LogoVisualstudio = "\uE9A4";

        public const string LogoWhatsapp = "\uE9A5";

        public const string LogoWindows = "\uE9A6";

        public const string LogoXamarin = "\uE9A7";

        public const string LogoYoutubeText = "\uE9A8";

        public const string LogoYoutube = "\uE9A9";

        public const string Mail = "\uE9AA";

        public const string MapPin = "\uE9AB";

        public const string Map = "\uE9AC";

        public const string Maximize = "\uE9AD";

        public const string Maximize2 = "\uE9AE";

        public const string Menu = "\uE9AF";

        public const string MessageCircle = "\uE9B0";

        public const string MessageSquare = "\uE9B1";

        public const string MessagesCircle = "\uE9B2";

        public const string MessagesSquare = "\uE9B3";

        public const string MicOff = "\uE9B4";

        public const string Mic = "\uE9B5";

        public const string Minimize = "\uE9B6";

        public const string Minimize2 = "\uE9B7";

        public const string MinusCircle = "\uE9B8";

        public const string MinusSquare = "\uE9B9";

        public const string Minus = "\uE9BA";

        public const string Module = "\uE9BB";

        public const string Monitor = "\uE9BC";

        public const string Moon = "\uE9BD";

        public const string MoreHorizontal = "\uE9BE";

        public const string MoreVertical = "\uE9BF";

        public const string Move = "\uE9C0";

        public const string Music = "\uE9C1";

        public const string Navigation = "\uE9C2";

        public const string Navigation2 = "\uE9C3";

        public const string Package = "\uE9C4";

        public const string Paperclip = "\uE9C5";

        public const string Percent = "\uE9C6";

        public const string PhoneCall = "\uE9C7";

        public const string PhoneForwarded = "\uE9C8";

        public const string PhoneIncoming = "\uE9C9";

        public const string PhoneMissed = "\uE9CA";

        public const string PhoneOff = "\uE9CB";

        public const string PhoneOutgoing = "\uE9CC";

        public const string Phone = "\uE9CD";

        public const string PieChart = "\uE9CE";

        public const string PlusCircle = "\uE9CF";

        public const string PlusSquare = "\uE9D0";

        public const string Plus = "\uE9D1";

        public const string Pocket = "\uE9D2";

        public const string Portrait = "\uE9D3";

        public const string Power = "\uE9D4";

        public const string Printer = "\uE9D5";

        public const string Radio = "\uE9D6";

        public const string RefreshCcw = "\uE9D7";

        public const string RefreshCw = "\uE9D8";

        public const string RotateCcw = "\uE9D9";

        public const string RotateCw = "\uE9DA";

        public const string Rss = "\uE9DB";

        public const string Save = "\uE9DC";

        public const string School = "\uE9DD";

        public const string Scissors = "\uE9DE";

        /// <summary>
        /// Position 223 is 0xDF, giving U+E9DF. MeldazaIconsFont.Search is U+E93D instead.
        /// </summary>
        public const string Search = "\uE9DF";

        public const string Send = "\uE9E0";

        public const string Server = "\uE9E1";

        public const string SettingsApplication = "\uE9E2";

        public const string SettingsRestore = "\uE9E3";

        public const string Settings = "\uE9E4";

        public const string ShapeArrowDown = "\uE9E5";

        public const string ShapeArrowLeft = "\uE9E6";

        public const string ShapeArrowRight = "\uE9E7";

        public const string ShapeArrowUp = "\uE9E8";

        public const string ShapeCertificate = "\uE9E9";

        public const string ShapeCircle = "\uE9EA";

        public const string ShapeHexagon = "\uE9EB";

        public const string ShapeOctagon2 = "\uE9EC";

        public const string ShapeOutlineCircles = "\uE9ED";

        public const string ShapeRoundRectangle = "\uE9EE";

        public const string ShapeTriangleLine2 = "\uE9EF";

        public const string ShapeTriangle = "\uE9F0";

        /// <summary>
        /// U+E9F1 here, while MeldazaIconsFont.Share is U+E93E, which is ChevronUp in this class.
        /// </summary>
        public const string Share = "\uE9F1";

        public const string Share2 = "\uE9F2";

        public const string ShieldOff = "\uE9F3";

        public const string Shield = "\uE9F4";

        public const string ShoppingBag = "\uE9F5";

        public const string ShoppingCart = "\uE9F6";

        public const string Shuffle = "\uE9F7";

        public const string Sidebar = "\uE9F8";

        public const string Slash = "\uE9F9";

        public const string Sliders = "\uE9FA";

        public const string Smartphone = "\uE9FB";

        public const string Speaker = "\uE9FC";

        public const string StarFill = "\uE9FD";

        public const string StarHalf = "\uE9FE";

        /// <summary>
        /// Position 255 is 0xFF, so this is U+E9FF, the last value below U+EA00.
        /// </summary>
        public const string Star = "\uE9FF";

        /// <summary>
        /// Position 256 carries into the third hex digit: U+E900 + 0x100 = U+EA00.
        /// </summary>
        public const string StopCircle = "\uEA00";

        public const string Tab = "\uEA01";

        public const string Tablet = "\uEA02";

        public const string TagDelete = "\uEA03";

        public const string Tag = "\uEA04";

        public const string Target = "\uEA05";

        public const string Terminal = "\uEA06";

        public const string TextAlignCenter = "\uEA07";

        public const string TextAlignJustify = "\uEA08";

        public const string TextAlignLeft = "\uEA09";

        public const string TextAlignRight = "\uEA0A";

        public const string TextBold = "\uEA0B";

        public const string TextItalic = "\uEA0C";

        public const string TextType = "\uEA0D";

        public const string TextUnderline = "\uEA0E";

        public const string Thermometer = "\uEA0F";

        public const string ThumbsDown = "\uEA10";

        public const string ThumbsUp = "\uEA11";

        public const string ToggleLeft = "\uEA12";

        public const string ToggleRight = "\uEA13";

        /// <summary>
        /// Position 276 is 0x114, so U+E900 + 0x114 = U+EA14.
        /// </summary>
        public const string Trash = "\uEA14";

        public const string Trash2 = "\uEA15";

        public const string TrendingDown = "\uEA16";

        public const string TrendingUp = "\uEA17";

        public const string Truck = "\uEA18";

        public const string Tv = "\uEA19";

        public const string Umbrella = "\uEA1A";

        public const string Unlock = "\uEA1B";

        public const string UploadCloud = "\uEA1C";

        public const string Upload = "\uEA1D";

        public const string UserCheck = "\uEA1E";

        public const string UserMinus = "\uEA1F";

        public const string UserPlus = "\uEA20";

        public const string UserX = "\uEA21";

        /// <summary>
        /// Position 290 is 0x122, giving U+EA22.
        /// </summary>
        public const string User = "\uEA22";

        public const string Users = "\uEA23";

        public const string VideoOff = "\uEA24";

        public const string Video = "\uEA25";

        public const string Voicemail = "\uEA26";

        public const string Volume = "\uEA27";

        public const string Volume1 = "\uEA28";

        public const string Volume2 = "\uEA29";

        public const string Volumex = "\uEA2A";

        public const string WalkthroughAndroidPhone = "\uEA2B";

        public const string WalkthroughAndroidTablet = "\uEA2C";

        public const string WalkthroughIpad = "\uEA2D";

        public const string WalkthroughIphone = "\uEA2E";

        public const string Watch = "\uEA2F";

        public const string WeatherCloudDrizzle = "\uEA30";

        public const string WeatherCloudLightning = "\uEA31";

        public const string WeatherCloudOff = "\uEA32";

        public const string WeatherCloudRain = "\uEA33";

        public const string WeatherCloudSnow = "\uEA34";

        public const string WeatherCloud = "\uEA35";

        public const string WeatherSun = "\uEA36";

        public const string WeatherSunrise = "\uEA37";

        public const string WeatherSunset = "\uEA38";

        public const string WeatherWind = "\uEA39";

        public const string Web = "\uEA3A";

        public const string WifiOff = "\uEA3B";

        /// <summary>
        /// U+EA3C at position 316. MeldazaIconsFont.Wifi is U+E945, which is CloseCircle in this
        /// class.
        /// </summary>
        public const string Wifi = "\uEA3C";

        public const string Wrench = "\uEA3D";

        public const string ZoomIn = "\uEA3E";

        /// <summary>
        /// Last constant: position 319 = 0x13F gives U+EA3F, the top of the 320-value run.
        /// </summary>
        public const string ZoomOut = "\uEA3F";
    }
}

using System.Collections;
using System.Collections.Generic;

public class CountryCodeImages {
	IDictionary<string, string> landcodeToOnlineImage = new Dictionary<string, string>();

	public CountryCodeImages() {
		landcodeToOnlineImage["AES"] = "D0B6ACE6-4BA5-4B22-8011-ACE1B012EDFE"; // Air port Aalesund, Norway
		landcodeToOnlineImage["ALA"] = "24A5E43F-8697-4D7D-9ED6-508A2D85B8A8"; // Airport Almaty, Kazakhstan
		landcodeToOnlineImage["AMS"] = "8F2AEFA7-55B4-4ABC-BCAC-E10E6252B77E"; // Airport Amsterdam, Netherlands
		landcodeToOnlineImage["ATH"] = "A1FAAC72-92A0-41AB-998A-60241D9EAC05"; // Airport Athen, Greece
		landcodeToOnlineImage["ATL"] = "19C28B57-46CD-460B-B0EB-C909B152452E"; // Airport Atlanta, USA
		landcodeToOnlineImage["AUA"] = "239E614E-37ED-4CEE-9CC3-C5316CA02709"; // Airport Aruba
		landcodeToOnlineImage["AUH"] = "F87C8C89-682A-42FE-ADB0-2B9D233E1865"; // Airport Abu Dhabi, UAE
		landcodeToOnlineImage["BAH"] = "F1B8C3F8-B26F-41FA-9C70-CD4BC6FD0BCB"; // Airport Bahrain
		landcodeToOnlineImage["BER"] = "5237D0F4-D2B4-4523-9CEE-7FA48C8FD1F2"; // Airport Berlin, Germany
		landcodeToOnlineImage["BJS"] = "82FE8651-2280-4E5C-A6DB-9F90F52BDDD5"; // Airport Beijin, China
		landcodeToOnlineImage["BKK"] = "D084B50A-4A13-4CA2-8E49-2FB700044793"; // Airport Bangkok, Thailand
		landcodeToOnlineImage["BUD"] = "69972AB3-80B6-49A0-B049-9A884A4227F7"; // Airport Budapest, Hungary
		landcodeToOnlineImage["BUH"] = "743A76A2-2564-46CC-82E3-9B155D13EE9B"; // Airport Bucharest, Romania
		landcodeToOnlineImage["CPH"] = "EE9242F7-34AE-4ADB-BCD7-3D17C89E073B"; // Airport Copenhagen, Denmark
		landcodeToOnlineImage["CPT"] = "6A4B4F47-2261-4B6B-B12C-796CDE38219B"; // Airport Cape Town, South Africa
		landcodeToOnlineImage["CUR"] = "CEB3FEE4-7B10-41A5-9DC4-53632A447FD3"; // Airport Curacao
		landcodeToOnlineImage["DEL"] = "3DA7F83D-CA6E-418D-BB6C-666E22318E57"; // Train Station Delhi
		landcodeToOnlineImage["DMM"] = "AE2D9BAF-6311-4701-B8CD-8AA49B9FD68D"; // Airport Dammam, Saudi Arabia
		landcodeToOnlineImage["DOH"] = "ADEBF867-6E72-4A9D-9616-0EA9C6AC9711"; // Airport Doha, Qatar
		landcodeToOnlineImage["DTT"] = "F6075C9A-3D54-45EA-B205-A647493A1747"; // Airport Detroit, USA
		landcodeToOnlineImage["DXB"] = "562C013A-3A61-4744-90EE-EE6E344D5B1F"; // Airport Dubai, UAE
		landcodeToOnlineImage["FUK"] = "420B00F4-4220-4E24-8954-B0CCD9147657"; // Airport Fukuoka, Japan
		landcodeToOnlineImage["GVA"] = "063230DE-A64E-48EA-BF33-B671E4CA8F7E"; // Airport Geneva, Switzerland
		landcodeToOnlineImage["HAV"] = "AC2B6417-3E2F-4A23-B7F4-4FC3C0729550"; // Airport Havanna, Cuba
		landcodeToOnlineImage["HEL"] = "2A1288B0-2BDA-45B0-AD88-7A71DFFF729C"; // Airport Helsinki, Finland
		landcodeToOnlineImage["HKG"] = "6568CC16-0C9C-434D-BFDA-CE0717F89568"; // Airport Hongkong, China
		landcodeToOnlineImage["HOU"] = "865D965B-58B7-401B-BC49-C3893E4A781B"; // Airport Houston, USA
		landcodeToOnlineImage["IEV"] = "EE7FB90F-4ECE-496A-8F96-9E444FDF0A0A"; // Airport Kiew, Ukraine
		landcodeToOnlineImage["JKT"] = "56615FC9-EF7D-48D3-ACA9-21552A2DF36F"; // Airport Jakarta, Indonesia
		landcodeToOnlineImage["JNB"] = "2DDF5037-66A8-40B7-93F0-EC80CDD98FBD"; // Airport Johannisburg, South Africa
		landcodeToOnlineImage["JRO"] = "EB15160F-510A-414C-9995-648BBC469845"; // Airport Kilimandscharo, Tanzania
		landcodeToOnlineImage["KAN"] = "F1BF6843-3467-4CB0-BF60-00D91E6F8747"; // Airport Kano, Nigeria
		landcodeToOnlineImage["KUL"] = "B0EA85EF-4C67-488D-8B65-BBB5EC9500BE"; // Airport Kuala Lumpur, Malaysia
		landcodeToOnlineImage["KWI"] = "31443255-7DC8-4470-A70D-5832F712C041"; // Airport Kuwait, Kuwait
		landcodeToOnlineImage["LAX"] = "63EC829A-84E7-4522-AE70-FC1B37CD0C95"; // Airport LA, USA
		landcodeToOnlineImage["LIM"] = "01DD1BAB-FDC1-4D7A-8367-B5C747042593"; // Airport Lima, Peru
		landcodeToOnlineImage["LIS"] = "681B4383-C790-42C3-954E-D58A1207F807"; // Airport Lissabon, Portugal
		landcodeToOnlineImage["LON"] = "48B2C363-BBB8-44C0-B63E-1486697DC604"; // Airport London, UK
		landcodeToOnlineImage["LOS"] = "F829EDEB-E560-4EDF-97C7-32F4F9318F42"; // Airport Lagos, Nigeria
		landcodeToOnlineImage["MAD"] = "6271EC04-5B5A-4F7A-8BBD-EF8C9019F659"; // Airport Madrid, Spain
		landcodeToOnlineImage["MEX"] = "A5ADC7EF-C619-4C06-A439-6F829BE3AB11"; // Airport Mex City, Mexico
		landcodeToOnlineImage["MNL"] = "C681094E-D3AF-4CBF-AB59-6A3BCDF3D4B1"; // Airport Manila, Pphilippines
		landcodeToOnlineImage["MOW"] = "17AC7D33-ED85-4BA8-9287-B76665FBA403"; // Airport Moscow, Russia
		landcodeToOnlineImage["NBO"] = "A5200214-D3C9-4A93-A38C-65B74A740907"; // Airport Nairobi, Kenya
		landcodeToOnlineImage["NYC"] = "3C8BF199-6742-4B9D-9510-481C97B85EF9"; // Airport Newyork, USA
		landcodeToOnlineImage["OSL"] = "6A60A513-6362-4A6A-A145-2C48C7801756"; // Airport Oslo, Norway
		landcodeToOnlineImage["PAR"] = "95F349E1-8ABB-402C-9250-0F695002FCC4"; // Airport Paris, France
		landcodeToOnlineImage["PTY"] = "F442D9AC-F647-40B1-A275-201C0EDCBAAB"; // Airport Panama City, Panama
		landcodeToOnlineImage["RIO"] = "CDF66E2A-F1EE-4280-A4D5-1C060E962FD5"; // Airport Rio, Brazil
		landcodeToOnlineImage["ROM"] = "339075C1-EB0D-4F48-8D6C-5DBC159FAED0"; // Airport Rom, Italy
		landcodeToOnlineImage["SAO"] = "38B4E51E-E480-47D1-BB73-A57491DD143C"; // Airport Sao Paulo, Brazil
		landcodeToOnlineImage["SEL"] = "1CF358F1-F481-409E-9652-DAE0060C85E8"; // Airport Seoul, South Korea
		landcodeToOnlineImage["SFO"] = "E9872DD4-4587-407F-A13F-81A6B5FC2410"; // Airport San Francisco, USA
		landcodeToOnlineImage["SIN"] = "0B302A80-586F-4AEB-85E2-EE0F9C81E476"; // Airport Singapore
		landcodeToOnlineImage["STO"] = "14B3CB3C-60F2-482E-B870-17A2BCCF2A83"; // Airport Stockholm, Sweden
		landcodeToOnlineImage["SYD"] = "E1482F5E-C3EF-43FC-951E-33FF33333D61"; // Airport Sydney, Australia
		landcodeToOnlineImage["TLV"] = "28C716A6-EE22-45CA-AF10-BAC8F02A3324"; // Airport Tel Aviv, Israel
		landcodeToOnlineImage["TPE"] = "2CC0B1E6-1030-4A83-9399-AE1469E818D2"; // Airport Taipeh, Taiwan
		landcodeToOnlineImage["TYO"] = "FB0BDB7F-C67A-4AFB-95A5-9052A617C40C"; // Airport Tokyo, Japan
		landcodeToOnlineImage["UIO"] = "6DB1819F-D429-4CEF-8C44-76E04E3712C2"; // Airport Quito, Ecuador
		landcodeToOnlineImage["VIE"] = "9EC050BA-CC7E-40B5-8879-FBE430E5CA5D"; // Airport Vienna, Austria
		landcodeToOnlineImage["WAS"] = "360B83D2-246F-4B6B-B3CA-E8DF74673A4B"; // Airport Washington, USA
		landcodeToOnlineImage["WAW"] = "F7751981-BB0F-40BE-8E5F-DA28366A03B4"; // Airport Warschau, Poland
		landcodeToOnlineImage["YMQ"] = "B8C35EF4-BCE2-452D-9C78-B2AD021AB0D4"; // Airport Montreal, Canada
		landcodeToOnlineImage["YTO"] = "5450DEDF-F13F-4F68-A288-D46BAC564B45"; // Airport Toronto, Canada
		landcodeToOnlineImage["YVR"] = "DBEA6EE8-D851-4A97-9CC9-6EA954901C1A"; // Airport Vancouver, Canada
		landcodeToOnlineImage["ACC"] = "7B01DBF7-11EA-42B9-AD30-DAED578D3744"; // Redemption Machine Ghana, Accra
		landcodeToOnlineImage["ZUR"] = "15CA5397-026A-41AA-A820-FEFDCCBF4F2C"; // Airport Zurich, Switzerland
		landcodeToOnlineImage["SHI"] = "C1952C78-345B-4592-AE36-327DA454A618"; // Markt Shijiu, China
		landcodeToOnlineImage["SAN"] = "C5D29CB3-ADF0-4F13-87A8-1349EAC282AE"; // Airport San Diego, USA
		landcodeToOnlineImage["GNH"] = "22C62400-B6AC-4BAB-8D21-79E5B3CC9D86"; // Markt Nanhai, China
		landcodeToOnlineImage["DPS"] = "10A65985-5F09-481A-85EF-E6C9856BA3A1"; // Airport Bali, Indonesia
	}

	public string getOnlineImage(string countryCode) {
		return landcodeToOnlineImage[countryCode];
	}


}

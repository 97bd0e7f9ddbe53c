/*
 * Builds a screen that lists the player's planes from the resume save's metadata. It shows a title
 * image, a nine-slice panel of the same size below it, a row of column headings, and a scrollable
 * PictureShower with one row per PlaneMetaData. Headings and rows put their Fleet, Seats, Range
 * and Speed columns at the same fractions (0.6, 0.7, 0.8, 0.9) of the slider width, so they line
 * up. update and OnGui do nothing until isCreated is true, and disposeScreen cleans up the shower.
 */
using UnityEngine;

public class PlanesScreen : BaseScreen {

    PictureShower planesShower;

    public PlanesScreen(Vector2 position) : base(position)
    {
        screenId = DictionaryDeserializer.GetText("PlanesScreenId");
    }

    public override void createScreen(bool withAnimation = true, object[] paramsForScreen = null )
    {
        // Repeated calls return here, so the children are not added a second time.
        if (isCreated)
        {
            return;
        }

        AnalyticsBinding.doPageVisit("Home/My Planes");

        Element2D title = new Element2D();
        title.InitElement2D(new Vector2(mainMenu.borderSpacingSide, mainMenu.borderSpacingTop), GRPCore.Instance.textureLoader["airplanes_image"]);
        addChild(title);

        // The panel reuses the title's x, width and height and is placed at borderSpacingBottom
        // minus the title height.
        Vector2 planePos = new Vector2(title.x, mainMenu.borderSpacingBottom - title.height);
        Element2D slider = new Element2D();

        slider = NineSliceHelper.nineSliceWindow(planePos, (int)title.width, (int)title.height, 0.1f);
        addChild(slider);


        int planeOffset = 20;

        // Leaves a 20-pixel margin on each side; for example, a title 800 wide gives a slider
        // width of 760.
        int sliderWidth = (int)title.width - (planeOffset * 2);
        planePos.x += planeOffset;
        // The net downward shift is 15 pixels, for the heading row.
        planePos.y += planeOffset - 5;
        Element2D mainText = createMainTextElements(planePos, sliderWidth);
        addChild(mainText);
        // Plane rows start 40 pixels below the headings.
        planePos.y += 40;
        
        SaveGameMetaData savedData = GRPCore.Instance.saveGameManager.GetSaveGameMetaData(SaveGameManager.SavePackageKey_Resume);

        System.Collections.Generic.List<Element2D> planeElements = new System.Collections.Generic.List<Element2D>();

        // With no resume save the list stays empty, and the shower is created with no rows.
        if (savedData != null)
        {
            int eleNum = 0;
            foreach (PlaneMetaData PMD in savedData.planeMetaData)
            {
                // Rows are 30 high; even indices (0, 2, 4…) get a background panel, so the rows
                // alternate striped and plain.
                planeElements.Add(createPlaneElement(PMD, sliderWidth, 30, eleNum % 2 == 0));
                eleNum++;
            }

        }
        planesShower = new PictureShower();
        // The visible height leaves out both margins and the 40-pixel heading offset; for example,
        // a title height of 600 gives 600 - 40 - 40 = 520.
        planesShower.InitShower<Element2D>(planePos, true, title.height - planeOffset*2-40, planeElements, 0);
        addChild(planesShower);

        // The base call comes last, after every child has been added.
        base.createScreen(withAnimation, paramsForScreen);
    }

    /// <summary>
    /// Returns a container holding five heading textures; the first heading sits at pos, and each
    /// other heading is centred on its column fraction of sliderWidth, offset by pos.x.
    /// </summary>
    Element2D createMainTextElements(Vector2 pos,int sliderWidth)
    {   
        int sizeX = 0;
        int sizeY = 0;
        LCFontSize fontSize = LCFontSize._24;

        Element2D mainElement = new Element2D();

        Element2D planeHeading = new Element2D();
        Element2D fleetHeading = new Element2D();
        Element2D seatHeading = new Element2D();
        Element2D CO2Heading = new Element2D();
        Element2D rangeHeading = new Element2D();

        Texture2D titleTex = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("AirplaneType"), out sizeX, out sizeY, ColorHelper.HexToColor("#ffffff"), LCFontSize._32);
        planeHeading.InitElement2D(pos, titleTex);

        // Half of the title text's height, captured before later calls overwrite sizeY; the
        // integer division truncates, so 41 gives 20.
        float halfSize = (int)sizeY / 2;


        Texture2D texture2 = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("Fleet"), out sizeX, out sizeY, ColorHelper.HexToColor("#ffffff"), fontSize);
        // Example: sliderWidth 760, pos.x 40 and a text width of 50 give x = 456 + 40 - 25 = 471;
        // the y value centres the smaller text on the title's vertical midline.
        fleetHeading.InitElement2D(new Vector2((sliderWidth * 0.6f) + pos.x - (sizeX / 2), planeHeading.y + halfSize - sizeY / 2), texture2);

        Texture2D texture3 = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("Seats"), out sizeX, out sizeY, ColorHelper.HexToColor("#ffffff"), fontSize);
        seatHeading.InitElement2D(new Vector2((sliderWidth * 0.7f) + pos.x - (sizeX / 2), planeHeading.y + halfSize - sizeY / 2), texture3);
        
        Texture2D texture4 = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("Range"), out sizeX, out sizeY, ColorHelper.HexToColor("#ffffff"), fontSize);
        rangeHeading.InitElement2D(new Vector2((sliderWidth * 0.8f) + pos.x - (sizeX / 2), planeHeading.y + halfSize - sizeY / 2), texture4);
        
        Texture2D texture5 = GRPCore.Instance.textureUtility.TextToTexture2D(DictionaryDeserializer.GetText("Speed"), out sizeX, out sizeY, ColorHelper.HexToColor("#ffffff"), fontSize);
        // The element named CO2Heading shows the "Speed" text in the 0.9 column.
        CO2Heading.InitElement2D(new Vector2((sliderWidth * 0.9f) + pos.x - (sizeX / 2), planeHeading.y + halfSize - sizeY / 2), texture5);

        mainElement.addChild(planeHeading);
        mainElement.addChild(fleetHeading);
        mainElement.addChild(seatHeading);
        mainElement.addChild(rangeHeading);
        mainElement.addChild(CO2Heading);

        return mainElement;
    }

    /// <summary>
    /// Builds one row; positions are local to the row and have no pos offset. The text columns are
    /// centred vertically within sliderHeight.
    /// </summary>
    Element2D createPlaneElement(PlaneMetaData PMD, int sliderWidth, int sliderHeight, bool needsBackground)
    {
        LCFontSize FontSize = LCFontSize._22;
        int spaceOffset = 20;
        Element2D PlaneElement;
        Element2D planeName = new Element2D();
        Element2D planeNumber = new Element2D();
        Element2D seatNumber = new Element2D();
        Element2D range = new Element2D();
        Element2D speed = new Element2D();

        if(needsBackground)
        {
            // Striped rows get a translucent nine-slice panel of the row size; the others are a
            // bare container.
            PlaneElement = NineSliceHelper.nineSliceWindow(Vector2.zero, sliderWidth, sliderHeight, 0.3f);
        }
        else
        {
            PlaneElement = new Element2D();
        }
        

        int sizeX = 0;
        int sizeY = 0;

        // Looks up the display name under "AirplaneName_" plus the plane key.
        string translatedKey = DictionaryDeserializer.GetText("AirplaneName_" + PMD.planeKey);

        Texture2D texture1 = GRPCore.Instance.textureUtility.TextToTexture2D(translatedKey, out sizeX, out sizeY, ColorHelper.HexToColor("#ffffff"), FontSize);
        // Vertical centring: for a row 30 high and text 22 high, y = 15 - 11 = 4.
        planeName.InitElement2D(new Vector2(spaceOffset, sliderHeight / 2 - sizeY / 2), texture1);

        Texture2D texture2 = GRPCore.Instance.textureUtility.TextToTexture2D("" + PMD.numberOfPlanes, out sizeX, out sizeY, ColorHelper.HexToColor("#ffffff"), FontSize);
        planeNumber.InitElement2D(new Vector2((sliderWidth * 0.6f) - (sizeX / 2), sliderHeight / 2 - sizeY / 2), texture2);

     

        Texture2D texture3 = GRPCore.Instance.textureUtility.TextToTexture2D("" + PMD.numberOfSeats, out sizeX, out sizeY, ColorHelper.HexToColor("#ffffff"), FontSize);
        seatNumber.InitElement2D(new Vector2((sliderWidth * 0.7f) - (sizeX / 2), sliderHeight / 2 - sizeY / 2), texture3);


        // The icons shift left by half the row height so they sit around their column fraction,
        // and they start at the top of the row.
        range.InitElement2D(new Vector2((sliderWidth * 0.8f) - (sliderHeight / 2), 0), getRangeTexture(PMD.range));
        
        speed.InitElement2D(new Vector2((sliderWidth * 0.9f) - (sliderHeight / 2), 0), getSpeedTexture(PMD.speed));

        // Forces both icons to 32×32 (row height + 2), whatever their texture size, so they stand
        // slightly taller than the row.
        range.height = range.width = speed.height = speed.width = sliderHeight + 2;

        PlaneElement.addChild(planeName);
        PlaneElement.addChild(planeNumber);
        PlaneElement.addChild(seatNumber);
        PlaneElement.addChild(range);
        PlaneElement.addChild(speed);
        return PlaneElement;


    }

    /// <summary>
    /// Starts with Icon_Speed_01 and replaces it only for the four classifications checked; any
    /// other value keeps that default.
    /// </summary>
    Texture2D getSpeedTexture(SpeedClassification speedClassification)
    {
        string Tex = "Icon_Speed_01";
        if (speedClassification == SpeedClassification.turtle)
        {
            Tex = "Icon_Speed_02";
        }
        else if (speedClassification == SpeedClassification.rabbit)
        {
            Tex = "Icon_Speed_03";
        }
        else if (speedClassification == SpeedClassification.ram)
        {
            Tex = "Icon_Speed_04";
        }
        else if (speedClassification == SpeedClassification.cheetah)
        {
            Tex = "Icon_Speed_05";
        }
        return GRPCore.Instance.textureLoader[Tex];
    }

    /// <summary>
    /// Any value other than mediumHaul or longHaul uses the short-haul icon.
    /// </summary>
    Texture2D getRangeTexture(DistanceClassification distanceClassification)
    {
        string Tex = "Icon_Haul_Short";
        if (distanceClassification == DistanceClassification.mediumHaul)
        {
            Tex = "Icon_Haul_Medium";
        }
        else if (distanceClassification == DistanceClassification.longHaul)
        {
            Tex = "Icon_Haul_Long";
        }
      
        return GRPCore.Instance.textureLoader[Tex];
    }

    public override void update()
    {
        base.update();
        // The base update always runs; the shower is updated only after creation.
        if (!isCreated)
            return;
        planesShower.UpdateContent();

    }
    public override void OnGui()
    {
        if (!isCreated)
            return;
        planesShower.OnGui();
    }

    public override void disposeScreen()
    {
        // The base disposes first, then the shower is cleaned up and its reference dropped.
        base.disposeScreen();
        planesShower.Cleanup();
        planesShower = null;
    }

}

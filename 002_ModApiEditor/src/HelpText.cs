/*
 * Holds the editor's help texts as compile-time string constants, one per topic: a getting-started
 * guide, notes for the folders and assets used to build parts, rocket engine XML, and the
 * XML-based UI. Each is a verbatim literal, so line breaks, blank lines and leading spaces in the
 * source become part of the text, and a double quote is written as two. Because they are const,
 * code that uses them gets the text inlined when it is compiled. The class is internal, so only
 * code in this editor assembly can reference them.
 */
namespace ModApi.Editor
{
    /// <summary>
    /// Static and stateless: it only groups the constants, so nothing has to be set up before they
    /// are read.
    /// </summary>
    internal static class HelpText
    {
        /// <summary>
        /// General guide that calls itself a text file. It covers project setup, the mod builder
        /// window, Debug versus Release saves, source control, special folders and loading
        /// resources. Its key rule is that resource paths must be full asset paths starting with
        /// 'Assets/' and ending with the file extension, as in its example
        /// 'Assets/Content/TestSphere.prefab'. The blank lines between sections are real empty
        /// lines inside the literal.
        /// </summary>
        public const string GettingStarted = @"Welcome to the SimpleRockets2 Mod Tools!

This text file, along with the other help text files, provides a bit of information to get started modding SimpleRockets2. For additional help and support, we recommend asking on the forums on our website: https://www.modding-forums.example/Forums/.

Initial Configuration:
The first thing to do is to remove the TextMeshPro package from your Unity project via Unity's Package Manager. Next, in the player settings, ensure that the Scripting Runtime Version is set to .NET 4.x Equivalent and set the API Compatability Level to .NET 4.x. You may need to restart Unity. If you haven't already, import the SimpleRockets2 ModTools into your project. At this point, there should be no compililation errors and you should be good to go.

Getting Started:
To get started on a mod, open the Mod Builder Window via the following menu item in the toolbar the top of Unity: SimpleRockets 2 -> Mod Builder Window. In the Mod Builder Window, give your mod a unique name; fill in the author, version, and description; and click 'Start Creating Mod'. This window is used for adding assets other new stuff to your mod (some stuff is automatically added, such as assemblies).

Saving a Mod:
Using the Mod Builder Window, there are two options for saving your mod: Debug and Release. Using the Save Mod (Debug) option will build the mod for the current Unity platform only and will do so with the DEBUG flag set. Some other shortcuts may be take as well to reduce the build time. It is a much quicker build process and is recommended when working on your mod. When it comes time to release your mod, please do so using the Release build option for the platform you are targeting, such as 'Save Mod (Windows/MacOS)'.

Source Control:
We recommend (and prefer) that you avoid committing the contents of the ModTools folder into source control. These files can always be restored by re-importing the ModTools package.

Special Folders:
The mod tools make use of some special folders to automatically include certain things in your mod or to automatically import certain assets correctly. Most or all of these folders should be automatically created when starting your mod, and they typically contain a help file with some more information about the purpose of the folder. A couple other notes regarding special folders... You shouldn't modify anything in the ModTools folder as that may affect the process of importing new versions of the mod tools. As for the 'Resources' folder, we recommend that you avoid using it (but its up to you). In mod projects, some auto-generated assets end up in the 'Resources' folder, based on stuff that is in the 'Content' folder.

Loading Resources:
Resources can be loaded from your mod's resource loader. This can be accessed via the 'Mod' class (automatically generated) like so: 'Mod.Instance.ResourceLoader'. Under the hood, mods use Unity's AssetBundle system, so when loading resources from a mod, be aware that you are loading an asset from an AssetBundle. As such, the resource paths you use need to be the full path of the asset, beginning with 'Assets/' and ending with the file extension (for example: Assets/Content/TestSphere.prefab).";

        /// <summary>
        /// One-sentence folder note saying that the PartManager creates designer part categories,
        /// which belong 'here'. Like most notes below, it speaks of 'here', so it is written to be
        /// read from inside the folder it describes.
        /// </summary>
        public const string PartCategories = @"Designer part categories can be created by the PartManager and should go here. These are used to create new categories in the part list in the designer.";

        /// <summary>
        /// Gives the only format rule for category icons: transparent sprites sized 50x50.
        /// </summary>
        public const string PartCategoryIcons = @"Part category icons should be located here. They should be transparent sprites of a 50x50 size.";

        /// <summary>
        /// Explains that parts defined only by designer part XML, such as saved sub-assemblies, are
        /// included by adding the XML text asset to the part's list in the mod builder window.
        /// </summary>
        public const string PartDesignerParts = @"Parts defined solely by designer part XML (such as XML created when saving sub-assemblies) can be included in mods. Simply add the XML to the project and then add the XML text asset to the part's list in the mod builder window.";

        /// <summary>
        /// Detail texture rules: 1024 x 1024, with 0.5 as the neutral base color. Per the text, a
        /// value such as 0.7 lightens the player's chosen part color and 0.3 darkens it. A special
        /// texture importer manages most of the remaining settings.
        /// </summary>
        public const string PartDetailTextures = @"Part detail textures should go here. They should be 1024 x 1024. The base color of the detail texture should be 0.5. Color values above 0.5 will lighten the player's selected part color and values below 0.5 will darken it. Most of the texture settings are automatically managed by a special texture importer.";

        /// <summary>
        /// Longest note. It says a part is only included once saved and that saving writes XML and
        /// a runtime prefab into the resources directory. Edits go to the prefab under
        /// Assets/Content/Craft/Parts/Prefabs/, not to the saved output. It then lists the child
        /// objects of a part prefab and describes part modifiers as a data object paired with a
        /// script. The nested list is formed by three and six leading spaces inside the literal, so
        /// reindenting these source lines changes the displayed text. The literal ends with a
        /// newline before its closing quote.
        /// </summary>
        public const string PartManager = @"The part manager's inspector window contains several utilities for creating part related assets as well as showing a list of parts that have been added to the project so far.

Parts will not be included in the mod unless they are 'saved' and show up in the mod builder window's list of parts. Parts can be saved by clicking the save button next to the part name in the part manager or with the save button on the root game object (PartDefinition script) of a part prefab. You can also quickly save all parts in the project with the 'Save All Parts' button in the PartManger.

A part prefab consists of a lot of data related to the part as well as the prefab that is used when the part is loaded in the game. When a part is saved, XML is generated representing the part and the part's prefab asset that is loaded at runtime is saved. The XML and prefab are both saved in the resources directory and should not be manually edited. When editing parts, do so by editing the part prefab in the Assets/Content/Craft/Parts/Prefabs/ directory and using one of the 'Save Part' buttons mentioned above.

A part prefab consists of the following objects:

   - Root Game Object
      - The root game object should have a PartDefinition script. The inspector for this script can be used to save the part as well as to easily add part modifiers, designer parts, and attach points to the part.

   - PartType object
      - The part type object contains a lot of data that describes the part, including the part modifiers. It should be a prefab instance with no overrides. The part type script contains some configuration information common to all parts of this type. The designer part script contains information related to how the part shows up in the part list in the designer. Modifier editor scripts can be added to the PartType to add various functionality to the part and the default values for those modifiers can be set here. Note that all parts should have a 'Config' modifier which contains a lot of common configuration data for all parts.

   - DesignerParts object
      - This contains child objects that are prefab instances of the PartType prefab and they may have prefab overrides. Each designer part object represents a new part in the part list in the designer. This allows you to have multiple parts that are all variations of the same part.

   - Part Styles object
      - This object has a PartDefinitionStyles script that contains some part style related options and the list of 'subparts' for the part. Subparts are used as a way to use different texturing on different pieces of the same part. New subparts can be created with this script, with style configuration for each one appearing as child objects of the PartStyles object. Each subpart can contain a list of part styles (typically used for changing the mesh of a part). Each part style can then contain a list of texture styles that are allowed for that part style. New texture styles can be created via the PartManager.

   - Prefab object
      - The prefab object will be saved as the root object of a prefab that is loaded at runtime to represent the part. The one exception to this is if the prefab object has a PartDefinitionPrefabReferenceEditor script attached, which can be used to point to a stock prefab that already exists in the game. PartColliderScripts should be added to prefab objects with colliders, with one being specified as the primary collider. A PartMeshScript can be added to objects with a MeshRenderer to tweak some rendering related options. Part modifiers scripts will be automatically added to the part's root game object at runtime and should not be manually added to the prefab.

   - AttachPoints object
      - Each child object (with an AttachPointEditorScript) should represent an attach point for the part. These child objects can be moved and rotated into proper position for the attach point.

Part modifiers consist of a data object and a monobehavior. Part modifiers are used to add a specific set of functionality to a part. Many part modifiers are written to provide the functionality of a specific part, but others provide common functionality can can be added to multiple parts.

   - PartModifierData
      - Represents the state of the part and is used for saving/loading the part.
      - Use attributes from the 'ModApi.Craft.Parts.Attributes' namespace on fields to get them to show up in the part properties flyout in the designer and/or to control their serialization for part XML.
      - Override OnDesignerInitialization and use the IDesignerPartPropertiesModifierInterface to hook into various events related to the part properties (such as OnPropertyChanged).

   - PartModifierScript
      - Contains the logic of the part such as the update methods.
      - The 'Data' property can be used to access the associated PartModifierData, generally used to read or write values to/from the data object.
      - Implement interfaces in the 'ModApi.GameLoop.Interfaces' namespace to implement Update, FixedUpdate, LateUpdate and other update related methods. This is recommended over the standard Unity update methods for part modifier scripts.
";

        /// <summary>
        /// Mesh import note. It warns that import code may change UVs and that the
        /// _PartModelImportData object controls this. Meshes must be added to the importer's model
        /// list before a subpart and material level can be assigned per submesh. Changes apply only
        /// after 'Save Changes', and a mesh that failed to import can be reimported from its
        /// context menu.
        /// </summary>
        public const string PartMeshes = @"Meshes used for parts should be added here. Code runs during the mesh import process that may modify mesh UVs for various purposes. The _PartModelImportData object can be used to control how the mesh is imported during this process. Part meshes should be added to the model list for the importer. Once tracked by the importer, you can specify which subpart a mesh belongs to (useful for using different textures on a single part). You can also specify which material level (Primary, Trim1, etc.) is associated with each submesh. Make sure to click the 'Save Changes' button to apply any changes made to the importer. If a mesh fails to import correctly due to compiler errors or other problems, you can always right click on a mesh and select 'Reimport'.";

        /// <summary>
        /// Normal map rules: 1024 x 1024, with most texture settings managed by an importer.
        /// </summary>
        public const string PartNormalMapTextures = @"Part normal map textures should go here. They should be 1024 x 1024. Most of the texture settings are automatically managed by a special texture importer.";

        /// <summary>
        /// Refers the reader to the PartManager readme for prefab details instead of repeating
        /// them.
        /// </summary>
        public const string PartPrefabs = @"Use the PartManager to create new part prefabs here. See the PartManager readme file for documentation related to part prefabs.";

        /// <summary>
        /// Says that part style extensions add custom textures to existing stock part styles. XML
        /// in the resources directory is created or updated whenever these assets change.
        /// </summary>
        public const string PartStyleExtensions = @"Part style extensions can be created by the part manager and should end up here. Part style extensions are used for adding custom textures to existing stock part styles. Whenever these assets change, a XML file will be automatically created/updated in the resources directory.";

        /// <summary>
        /// Defines a texture style as a detail plus normal map texture pair. Detail textures go in
        /// 'Detail' and normal maps in 'Normal', or they may be left out of the mod.
        /// TextureStyles.xml in Resources is kept up to date automatically.
        /// </summary>
        public const string PartTextureStyles = @"New part texture styles can be created via the PartManager object. A part texture style is a detail texture and normal map texture set that can be applied to a part. The detail textures should go in the 'Detail' folder and the normal maps should go in the 'Normal' folder, otherwise the textures and styles may fail to be included in the mod. A TextureStyles.xml file will be automatically created and updated in the Resources folder when texture style assets change.";

        /// <summary>
        /// Guide to extending propulsion through Propulsion.xml: fuels, engines with optional
        /// subtypes, and nozzles. An entry whose id exactly matches an existing one overrides it.
        /// Prefabs are found by a prefix plus the id, so prefabId 'Bell' on an engine looks for
        /// 'Chamber_Bell'. The same holds for Cycle_, Gimbal_, Audio_, Nozzle_ and Extension_. The
        /// doubled quotes here print as single quotes, and backslashes in paths need no escaping in
        /// a verbatim literal.
        /// </summary>
        public const string RocketEngines = @"When it comes to creating custom rocket engines, it is possible to plug in to and extend the existing system. In the Propulsion.xml file (Assets\Content\Craft\Parts\RocketEngines\Propulsion.xml), you can add entries for custom fuel types, rocket engines, and rocket engine nozzles. The XML file is linked to a schema file for easier XML editing. The propuslion XML file used by the game for stock compontents as been provided for reference (Assets\ModTools\Parts\Propulsion.xml). These custom components can link to prefabs based on naming conventsions as mentioned below. Any custom prefabs used by your custom propulsion XML should be located in this folder (""Assets\Content\Craft\Parts\RocketEngines\"") and named appropriately. 


Custom Fuels

Fuel XML elements can be added under the Fuels element. Each Fuel element adds a new fuel type to the game. Each fuel may have an optional Visual child element describing the visual look of the exhaust. Fuels can only be used by engine types that include the fuel ID in their list of supported fuels.


Custom Engines

RocketEngine XML elements can be added beneath the RocketEngines XML element. A RocketEngine element can optionally list SubType child elements beneath it. If an engine has subtypes, the base type is not selectable as its only purpose is to set common default values shared by all sub types. New subtypes can be added to existing stock engines. If the id of a RocketEngine with no subtypes or an id of a Subtype exactly matches an existing ID, the existing item will be overridden. 

Rocket engines have several attributes that can link them to prefabs (either stock prefabs or custom prefabs). Custom prefabs will need to be manually added to the mod builder window.

prefabId - Chamber: The chamber prefab is the main portion of the engine. The 'prefabId' attribute identifies the prefab to load. The prefab must be in the appropriate folder (mentioned above) and named ""Chamber_[prefabId]"". The chamber prefab should have an EngineComponentScript on its root game object.

subPrefabId - Cycle: The optional cycle prefab provides extra detail to the chamber prefab. It is a way for engines to share the same chamber but each have unique additional engine details. The 'subPrefabId' attribute, if specified, identifies the prefab to load. The prefab must be in the appropriate folder (mentioned above) and named ""Cycle_[subPrefabId]"". 

gimbalId - Gimbal: The optional gimbal prefab provides the gimbal actuators that will animate when the engine gimbals. The 'gimbalId' attribute, if specified, identifies the prefab to load. The prefab must be in the appropriate folder (mentioned above) and named ""Gimbal_[gimbalId]"". There should be one or more EngineActuatorScripts in this prefab. 

audio - Audio: The audio prefab is the prefab that handles the sound effects for the engine. The 'audio' attribute identifies the prefab to load. The prefab must be in the appropriate folder (mentioned above) and named ""Audio_[audioId]"". The prefab should have a LoopingAudioScript component.


Custom Nozzles

RocketNozzle XML elements can be added beneath the RocketNozzles XML element. If the id of a RocketNozzle matches an existing ID, the existing item will be overridden. Rocket nozzles are only available on rocket engines that specify the rocket nozzle id in thier list of comma separated rocket nozzle ids specified with the 'nozzles' attribute on a RocketEngine or SubType. 

Rocket nozzles have a couple attributes that can link them to prefabs (either stock prefabs or custom prefabs).

prefabId - Nozzle: The nozzle prefab is the main portion of the rocket engine nozzle. The 'prefabId' attribute identifies the prefab to load. The prefab must be in the appropriate folder (mentioned above) and named ""Nozzle_[prefabId]"". The prefab should have an EngineComponentScript on its root game object.

extensionPrefabId - Extension: The nozzle extension prefab is an optional portion of the nozzle that is resizable via the part properties in the in-game designer. The 'extensionPrefabId' attribute identifies the prefab to load. The prefab must be in the appropriate folder (mentioned above) and named ""Extension_[extensionPrefabId]"". The prefab should have an EngineComponentScript on its root game object.


EngineComponentScript

Some prefab components, as mentioned above, should have an EngineComponentScript on their root game object. This script helps position and size the component and collider. Clicking the 'Calculate Bounds' button on this script in the Unity inspector window can help auto-generate the required information, but sometimes you may need to manually enter or tweak values.
";

        /// <summary>
        /// Names the XML-based UI system the game uses. It explains that assets in this folder tree
        /// join a UI resource database and get resource paths from their asset name and parent
        /// folders, without being added in the mod builder window. It also points to a manifest of
        /// stock paths, to stock UI XML kept only for reference, and to the runtime helpers on
        /// Game.Instance.UserInterface.
        /// </summary>
        public const string XmlUI = @"The game uses and XML-based UI system called XmlLayout (http://www.digital-legacy.co.za/XmlLayout/Documentation).

Assets added to this directory and all subdirectories will be included in the resource database used by UI system (also in this directory). These resources can then be referred to in UI XML by their resource path. The resource path for each resource is generated based on the asset name and parent directories.  Inspect the resource database in this directory to see a list of assets it currently includes as well as each asset's resource path. These assets to not need to be explicitly included in the mod via the mod builder window.

A list of stock resource paths can be found here: 'Assets\ModTools\UI\StockUserInterfaceResourcesManifest.txt'.

The XML used to generate the stock UI's in the game can be found here: 'Assets\ModTools\UI\Xml\'. These should not be modified, they are only for reference.

Several utility methods for instantiating XML based UIs at runtime can be found on 'Game.Instance.UserInterface'.";

        /// <summary>
        /// Override rule: a resource in this folder's database whose path exactly matches a stock
        /// UI resource path replaces the stock resource in the game.
        /// </summary>
        public const string XmlUIOverrides = @"Read the other UI help file for details on the UI system.

The UI resource database in this directory is used for overriding stock resources in the game. If a resource path exactly matches an existing UI resource path in the stock game, that resource will be replaced by the resource in this mod.";
    }
}

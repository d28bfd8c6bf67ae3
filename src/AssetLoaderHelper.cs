/*
 * Loads game assets from Unity Resources into shared caches, one method per kind: sprites and
 * their info into Prot2DSpriteCache, audio clips into SoundCache, particle systems into
 * PartSystemCache, a binary data asset decoded through ExcelMaster, and effects through AEL.init.
 * Each method is guarded by its own static flag, so after a successful first run, later calls on
 * the same or any other instance return at once.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using EvtaDor.Effects;
using UnityEngine;

public class AssetLoaderHelper 
{
    /// <summary>
    /// These flags are static, so they are shared by every AssetLoaderHelper instance rather than
    /// kept per object.
    /// </summary>
    static bool texturesLoaded = false;
    static bool audioClipsLoaded = false;
    static bool partSystemsLoaded = false;
    static bool effectsLoaded = false;
    static bool csvLoaded = false;

    public AssetLoaderHelper()
    {
    }

    public void loadTextures()
    {
        if (!texturesLoaded)
        {
            // The flag is set before any loading here, whereas the other methods set it only after
            // their work. If loading throws, later calls still skip textures.
            texturesLoaded = true;

            Prot2DSpriteCache spriteCache = Prot2DSpriteCache.Instance;

            // Sprite info comes from text assets at the same paths as the sprite sheets below,
            // except that the gui entry loads the whole "textures/gui/" folder.
            spriteCache.loadSpriteInfos(Resources.Load("textures/buildings/buildings_and_misc", typeof(TextAsset)),
                                        Resources.Load("textures/gui/gui", typeof(TextAsset)),
                                        Resources.Load("textures/upc/units_projectiles_carts", typeof(TextAsset)));

            Sprite[][] sprites =
            {
               Resources.LoadAll<Sprite>("textures/buildings/buildings_and_misc"),
               Resources.LoadAll<Sprite>("textures/gui/"),
               Resources.LoadAll<Sprite>("textures/upc/units_projectiles_carts")
            };

            // Each sheet is registered under a shorter key ("textures/buildings", and so on), so
            // lookups must use that key and not the load path.
            spriteCache.loadSprites(sprites[0], "textures/buildings", true);
            spriteCache.loadSprites(sprites[1], "textures/gui", true);
            spriteCache.loadSprites(sprites[2], "textures/upc", true);
            spriteCache.spriteByName("battlemap_normal_grid1", "textures/battlemap");
            spriteCache.spriteByName("battlemap_normal_grid2", "textures/battlemap");
        }
    }

    public void loadSounds()
    {
        if (!audioClipsLoaded)
        {
            UnityEngine.Object[] objects = Resources.LoadAll("Audio/");
            SoundCache.Instance.loadAudioClips(objects);
            audioClipsLoaded = true;
        }
    }

    public void loadParticleSystems()
    {
        if (!partSystemsLoaded)
        {
            UnityEngine.Object[] objects = Resources.LoadAll("ParticleSystems/ParticleSystems");
            PartSystemCache.Instance.loadParticleSystems(objects);
            partSystemsLoaded = true;
        }
    }

    public void loadCSV()
    {
        if (!csvLoaded)
        {
            TextAsset ta = ((TextAsset)Resources.Load("csv/binary/csv_binary"));
            Stream fs = new MemoryStream(ta.bytes);

            IFormatter formatter = new BinaryFormatter();
            ExcelMaster excelMaster = new ExcelMaster();
            // The stream holds pairs of a type-name string and a payload. Each pass reads the
            // name, then hands the stream to that type's desSerializeFunc. That function must
            // consume exactly its payload, so that the next Deserialize starts on a name.
            while (fs.Position < fs.Length)
            {
                string type = (string)formatter.Deserialize(fs);
                excelMaster.excelTypes[type].desSerializeFunc(fs);
            }

            // The flag is set only after the whole stream has been parsed, so a call that throws
            // while parsing leaves csvLoaded false.
            csvLoaded = true;

            fs.Close();
        }
    }

    public void loadEffects()
    {
        if (!effectsLoaded)
        {
            AEL.init();
            effectsLoaded = true;
        }
    }
}

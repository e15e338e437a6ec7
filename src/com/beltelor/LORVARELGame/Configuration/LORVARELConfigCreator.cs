/*
 * Turns fetched config JSON into a typed value in two timed stages: it parses the JSON into an
 * IConfig, then reads that with the given parser. A parse failure becomes a ConfigApplyError and a
 * read failure an ApplyInitError; both carry the source URLs.
 */
using com.beltelor.CalroRa.Configuration;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Utilities;

namespace com.beltelor.LORVARELGame.Configuration {
  public static class LORVARELConfigCreator {
    public static Either<ApplyError, A> apply<A>(
      ConfigJsonWithURL cfgJson, Config.Parser<A> parser, ITiming timing
    ) {
      timing.openScope($"json_to_{nameof(IConfig)}");
      var cfgE = Config.parseJson(cfgJson.json);
      timing.closeScope();
      return cfgE
      .mapLeft<ApplyError>(
        err => new ConfigApplyError(err, cfgJson.urls)
      )
      .flatMapRight(cfg => {
        timing.openScope($"{nameof(IConfig)}_to_{nameof(A)}");
        var res = cfg.eitherAs(parser);
        timing.closeScope();
        return res.mapLeft<ApplyError>(
          err => new ApplyInitError(cfgJson.urls, new ReadError(cfg, err))
        );
      });
    }
  }
}

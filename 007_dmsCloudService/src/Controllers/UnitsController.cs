/*
 * Serves GET api/units, which returns the units held in UnitsCache. The constructor throws if no
 * cache is supplied.
 */
using System;
using System.Collections.Generic;
using dmsCloudService.Caches;
using dmsCloudService.Services.Responses;
using Microsoft.AspNetCore.Mvc;

namespace dmsCloudService.Controllers
{
	[Route("api/[controller]")]
	[ApiController]
	public class UnitsController : Controller
	{
		private readonly UnitsCache unitsCache;

		public UnitsController(UnitsCache unitsCache)
		{
			this.unitsCache = unitsCache ?? throw new ArgumentNullException(nameof(unitsCache));
		}
		
		[HttpGet]
		[ProducesResponseType(typeof(IEnumerable<UnitResponse>), 200)]
		public IActionResult Get()
		{
			var units = unitsCache.GetUnits();
			return Ok(units);
		}
	}
}
